/*
 * Drives TargetLibraryImporter.ImportFile with two mocked import logics, a mocked wait dialog,
 * mocked configuration settings and a mocked library name prompter, and checks the calls
 * ImportFile makes. Each test records its expectations first and then runs ImportFile inside
 * ReplayAndVerify. The helpers build the import path in layers. SetUpStartWith2NdImportLogic
 * covers extension matching and the yes/no prompt. SetUpImportTargets adds the wait dialog, the
 * ImportTargets call and the rename prompt. The tests themselves then add the per-target
 * standard-type reads, the licence checks and the final ValidateAndStoreTargets call.
 */
using System;
using System.Collections.Generic;
using ATSIICore;
using ATSIICore.Targets;
using GenericGUI;
using NUnit.Framework;
using Rhino.Mocks;
using AlraLio.ColorEnumerations;
using AlraLio.Utility.Rhino;

namespace TargetLibrary.Data
{
	[TestFixture]
	public class TestTargetLibraryImporter : MockTestClass
	{
		/// <summary>
		/// Two import logics let the tests show that the importer picks the one whose extension
		/// matches; in every test here that is the second one.
		/// </summary>
		private ILibraryImportLogic _libraryImportLogicMock1;
		private ILibraryImportLogic _libraryImportLogicMock2;
		private TargetLibraryImporter _targetLibraryImporter;
		/// <summary>
		/// Its ShowWaitDialog call is replaced so that the long task runs at once on the test
		/// thread.
		/// </summary>
		private ShowerWaitDialog _showerWaitDialogMock;
		/// <summary>
		/// Passed to every ImportFile call, but no test sets an expectation on it.
		/// </summary>
		private IValidLibraryNameDeterminer _validLibraryNameDeterminerMock;
		private Target _targetMock1;
		private Target _targetMock2;
		private IConfigurationSettings _configSettingsMock;
		private TargetColor _targetColorMock1;
		private TargetColor _targetColorMock2;
		private ITargetLibraryNamePrompter _targetLibraryNamePrompterMock;

		/// <summary>
		/// Matches ShowWaitDialog's signature, so Rhino Mocks' Do can replace that call with the
		/// anonymous method in SetUpImportTargets.
		/// </summary>
		delegate void ShowWaitDialogDelegate(ILongTask longTask, object obj, string strTitle);

		/// <summary>
		/// Plays the same role for ImportTargets. The out parameter has to be part of the delegate
		/// so that the replacement can hand back a library name.
		/// </summary>
		delegate List<Target> ImportTargetsDelegate(string fileName, out string libraryName, bool isG7Targets);

		/// <summary>
		/// Builds fresh mocks before each test. The mocks come from CreateMock, so a call that was
		/// not recorded as expected fails the test.
		/// </summary>
		protected override void SetupImpl()
		{
			_libraryImportLogicMock1 = Mocks.CreateMock<ILibraryImportLogic>();
			_libraryImportLogicMock2 = Mocks.CreateMock<ILibraryImportLogic>();
			_showerWaitDialogMock = Mocks.CreateMock<ShowerWaitDialog>();
			_configSettingsMock = Mocks.CreateMock<IConfigurationSettings>();
			_targetLibraryNamePrompterMock = Mocks.CreateMock<ITargetLibraryNamePrompter>();
			// The importer gets both import logics in this order, so SupportedExtension is
			// expected from the first and then from the second.
			_targetLibraryImporter = new TargetLibraryImporter(new[]
			                                                   {
				                                                   _libraryImportLogicMock1,
				                                                   _libraryImportLogicMock2
			                                                   }, _showerWaitDialogMock,
			                                                   _configSettingsMock,
			                                                   _targetLibraryNamePrompterMock);

			_validLibraryNameDeterminerMock = Mocks.CreateMock<IValidLibraryNameDeterminer>();
			_targetMock1 = Mocks.CreateMock<Target>();
			_targetMock2 = Mocks.CreateMock<Target>();

			_targetColorMock1 = Mocks.CreateMock<TargetColor>();
			_targetColorMock2 = Mocks.CreateMock<TargetColor>();
		}

		[Test]
		[ExpectedException(typeof (ApplicationException))]
		public void TestImportFileUnsupportedFileExt()
		{
			// Neither ".blah1" nor ".blah2" matches "some.file", so ImportFile must throw
			// ApplicationException once it has read both extensions.
			Expect.Call(_libraryImportLogicMock1.SupportedExtension).Return(".blah1");
			Expect.Call(_libraryImportLogicMock2.SupportedExtension).Return(".blah2");

			ReplayAndVerify(() =>
			                {
				                _targetLibraryImporter.ImportFile("some.file", _validLibraryNameDeterminerMock);
			                });
		}

		[Test]
		public void TestImportFileCancelImport()
		{
			// The user answers No to the prompt. Nothing after the prompt is expected, so
			// ImportFile must stop without showing the wait dialog.
			SetUpStartWith2NdImportLogic(false);
			ReplayAndVerify(() =>
			                {
				                _targetLibraryImporter.ImportFile("some.FILE", _validLibraryNameDeterminerMock);
			                });
		}

		/// <summary>
		/// Sets up the start of every import path. "some.FILE" matches the second logic's ".file",
		/// so the match must ignore case. That logic's prompt text and title go to
		/// PopupYesNoMessageBox, which answers with promptResponse.
		/// </summary>
		private void SetUpStartWith2NdImportLogic(bool promptResponse)
		{
			Expect.Call(_libraryImportLogicMock1.SupportedExtension).Return(".blah1");
			Expect.Call(_libraryImportLogicMock2.SupportedExtension).Return(".file");
			Expect.Call(_libraryImportLogicMock2.PromptMessage).Return("Do you want to import?");
			Expect.Call(_libraryImportLogicMock2.PromptTitle).Return("Prompt Title");
			Expect.Call(_showerWaitDialogMock.PopupYesNoMessageBox("Do you want to import?", "Prompt Title")).Return(
				promptResponse);
		}

		[Test]
		[ExpectedException(typeof (ApplicationException))]
		public void TestImportFileNoTargets()
		{
			// An empty list from ImportTargets must make ImportFile throw ApplicationException.
			List<Target> importedTargets = new List<Target>();
			SetUpImportTargets("some.FILE", "my imported library", importedTargets, "blah");

			ReplayAndVerify(() =>
			                {
				                _targetLibraryImporter.ImportFile("some.FILE", _validLibraryNameDeterminerMock);
			                });
		}

		/// <summary>
		/// Continues the start path after a Yes answer. The progress message becomes the wait
		/// dialog title, the long task runs, ImportTargets returns importedTargets with libraryName
		/// as its out value, and the prompter is asked with that name and answers newLibraryName.
		/// </summary>
		private void SetUpImportTargets(string fileName, string libraryName, List<Target> importedTargets,
		                                string newLibraryName)
		{
			SetUpStartWith2NdImportLogic(true);
			Expect.Call(_libraryImportLogicMock2.ProgressMessage).Return("Now importing ...");
			// The null arguments only record the call. IgnoreArguments lets any real call match,
			// and Do checks the real arguments instead.
			_showerWaitDialogMock.ShowWaitDialog(null, null, null);
			LastCall
				.IgnoreArguments()
				.Do((ShowWaitDialogDelegate)delegate(ILongTask longTask, object obj, string strTitle)
				                            {
					                            Assert.IsNull(obj);
					                            Assert.AreEqual("Now importing ...", strTitle);
					                            // Runs the task synchronously, so the ImportTargets
					                            // expectation below is met inside ShowWaitDialog.
					                            longTask.DoTask(null);
				                            });
			// Recording needs a variable for the out parameter. libraryName fills that role here,
			// and the Do delegate sets the real out value.
			_libraryImportLogicMock2.ImportTargets(null, out libraryName, false);
			LastCall
				.IgnoreArguments()
				.Do(
					(ImportTargetsDelegate)
					delegate(string pFileName, out string pLibraryName, bool pIsG7Targets)
					                       {
						                       // AreSame compares references. The tests pass the
						                       // same "some.FILE" literal, which C# interns, so the
						                       // file name must reach ImportTargets unchanged.
						                       Assert.AreSame(fileName, pFileName);
						                       pLibraryName = libraryName;
						                       return importedTargets;
					                       });
			// A null answer stands for the user cancelling the rename, which is how
			// TestImportFileCancelLibraryRename uses it.
			Expect.Call(_targetLibraryNamePrompterMock.PromptForLibraryName(libraryName)).Return(newLibraryName);
		}

		[Test]
		public void TestImportFileCancelLibraryRename()
		{
			List<Target> importedTargets = new List<Target>();
			importedTargets.Add(_targetMock1);
			importedTargets.Add(_targetMock2);
			// The new name is null and no per-target checks or ValidateAndStoreTargets call are
			// expected, so ImportFile must stop once the rename is cancelled.
			SetUpLibraryImportWithNameCheck("some.FILE", null, importedTargets);

			ReplayAndVerify(() =>
			                {
				                _targetLibraryImporter.ImportFile("some.FILE", _validLibraryNameDeterminerMock);
			                });
		}

		/// <summary>
		/// Fixes the name read from the file to "my imported library" and varies only the name the
		/// user answers.
		/// </summary>
		private void SetUpLibraryImportWithNameCheck(string fileName, string newLibraryName,
		                                             List<Target> importedTargets)
		{
			SetUpImportTargets(fileName, "my imported library", importedTargets, newLibraryName);
		}

		[Test]
		[Ignore("Reaches the modal FrmTargetChooser, which needs a person to choose the targets.")]
		public void TestImportFile()
		{
			List<Target> importedTargets = new List<Target>();
			importedTargets.Add(_targetMock1);
			importedTargets.Add(_targetMock2);
			SetUpLibraryImportWithNameCheck("some.FILE", "changed lib name", importedTargets);

			// Each target's standard type is read twice, once in each of two passes over the
			// targets. All targets are spectral here, so no licence check is expected.
			Expect.Call(_targetMock1.TargetColor).Return(_targetColorMock1);
			Expect.Call(_targetColorMock1.StandardType).Return(EStandardType.StandardSpectral);
			Expect.Call(_targetMock2.TargetColor).Return(_targetColorMock2);
			Expect.Call(_targetColorMock2.StandardType).Return(EStandardType.StandardSpectral);

			Expect.Call(_targetMock1.TargetColor).Return(_targetColorMock1);
			Expect.Call(_targetColorMock1.StandardType).Return(EStandardType.StandardSpectral);
			Expect.Call(_targetMock2.TargetColor).Return(_targetColorMock2);
			Expect.Call(_targetColorMock2.StandardType).Return(EStandardType.StandardSpectral);

			// The targets must be stored under the name the user chose, not under the name read
			// from the file.
			_libraryImportLogicMock2.ValidateAndStoreTargets("changed lib name", importedTargets);

			ReplayAndVerify(() =>
			                {
				                _targetLibraryImporter.ImportFile("some.FILE", _validLibraryNameDeterminerMock);
			                });
		}

		[Test]
		[Ignore("Reaches the modal FrmTargetChooser, which needs a person to choose the targets.")]
		public void TestImportFileDensity()
		{
			List<Target> importedTargets = new List<Target>();
			importedTargets.Add(_targetMock1);
			importedTargets.Add(_targetMock2);
			SetUpLibraryImportWithNameCheck("some.FILE", "changed lib name", importedTargets);

			// Same expectations as TestImportFile: both targets are spectral and no licence is
			// checked.
			Expect.Call(_targetMock1.TargetColor).Return(_targetColorMock1);
			Expect.Call(_targetColorMock1.StandardType).Return(EStandardType.StandardSpectral);
			Expect.Call(_targetMock2.TargetColor).Return(_targetColorMock2);
			Expect.Call(_targetColorMock2.StandardType).Return(EStandardType.StandardSpectral);

			Expect.Call(_targetMock1.TargetColor).Return(_targetColorMock1);
			Expect.Call(_targetColorMock1.StandardType).Return(EStandardType.StandardSpectral);
			Expect.Call(_targetMock2.TargetColor).Return(_targetColorMock2);
			Expect.Call(_targetColorMock2.StandardType).Return(EStandardType.StandardSpectral);

			_libraryImportLogicMock2.ValidateAndStoreTargets("changed lib name", importedTargets);

			ReplayAndVerify(() =>
			                {
				                _targetLibraryImporter.ImportFile("some.FILE", _validLibraryNameDeterminerMock);
			                });
		}

		[Test]
		[Ignore("Reaches the modal FrmTargetChooser, which needs a person to choose the targets.")]
		public void TestImportFileISO()
		{
			List<Target> importedTargets = new List<Target>();
			importedTargets.Add(_targetMock1);
			importedTargets.Add(_targetMock2);
			SetUpLibraryImportWithNameCheck("some.FILE", "changed lib name", importedTargets);

			Expect.Call(_targetMock1.TargetColor).Return(_targetColorMock1);
			Expect.Call(_targetColorMock1.StandardType).Return(EStandardType.StandardSpectral);
			Expect.Call(_targetMock2.TargetColor).Return(_targetColorMock2);
			// The second target is ISO 13655, so the ISO licence is checked once, between the two
			// passes. With the licence enabled, the import goes on to store both targets.
			Expect.Call(_targetColorMock2.StandardType).Return(EStandardType.ISO13655);

			Expect.Call(_configSettingsMock.IsISOEnabled()).Return(true);

			Expect.Call(_targetMock1.TargetColor).Return(_targetColorMock1);
			Expect.Call(_targetColorMock1.StandardType).Return(EStandardType.StandardSpectral);
			Expect.Call(_targetMock2.TargetColor).Return(_targetColorMock2);
			Expect.Call(_targetColorMock2.StandardType).Return(EStandardType.StandardSpectral);

			_libraryImportLogicMock2.ValidateAndStoreTargets("changed lib name", importedTargets);

			ReplayAndVerify(() =>
			                {
				                _targetLibraryImporter.ImportFile("some.FILE", _validLibraryNameDeterminerMock);
			                });
		}

		[Test]
		public void TestImportFileISONotSupported()
		{
			List<Target> importedTargets = new List<Target>();
			importedTargets.Add(_targetMock1);
			importedTargets.Add(_targetMock2);
			// The prompter answers with the unchanged name, so the import reaches the target
			// checks.
			SetUpImportTargets("some.FILE", "my imported library", importedTargets, "my imported library");

			Expect.Call(_targetMock1.TargetColor).Return(_targetColorMock1);
			Expect.Call(_targetColorMock1.StandardType).Return(EStandardType.StandardSpectral);
			Expect.Call(_targetMock1.TargetColor).Return(_targetColorMock1);
			Expect.Call(_targetColorMock1.StandardType).Return(EStandardType.StandardSpectral);
			Expect.Call(_targetMock2.TargetColor).Return(_targetColorMock2);
			Expect.Call(_targetColorMock2.StandardType).Return(EStandardType.ISO13655);

			// With the ISO licence off, ImportFile must throw with exactly the message below, and
			// ValidateAndStoreTargets is never expected.
			Expect.Call(_configSettingsMock.IsISOEnabled()).Return(false);

			ReplayAndVerify(() =>
			                {
				                try
				                {
					                _targetLibraryImporter.ImportFile("some.FILE", _validLibraryNameDeterminerMock);
					                // This line runs only if nothing was thrown. The catch below
					                // then also catches this failure, whose message differs from
					                // the expected text, so the test still fails.
					                Assert.Fail("should have thrown");
				                }
				                catch (Exception ex)
				                {
					                Assert.AreEqual("The importing of ISO targets not supported with current license.  Please contact your vendor for licensing options.", ex.Message);
				                }
			                });
		}

		[Test]
		[Ignore("Reaches the modal FrmTargetChooser, which needs a person to choose the targets.")]
		public void TestImportFileG7()
		{
			List<Target> importedTargets = new List<Target>();
			importedTargets.Add(_targetMock1);
			importedTargets.Add(_targetMock2);
			SetUpLibraryImportWithNameCheck("some.FILE", "changed lib name", importedTargets);

			Expect.Call(_targetMock1.TargetColor).Return(_targetColorMock1);
			Expect.Call(_targetColorMock1.StandardType).Return(EStandardType.G7);
			Expect.Call(_targetMock1.TargetColor).Return(_targetColorMock1);
			Expect.Call(_targetColorMock1.StandardType).Return(EStandardType.G7);

			// The G7 licence is checked after the first target reports G7. With it enabled, the
			// second target is read and both targets are stored.
			Expect.Call(_configSettingsMock.IsG7Enabled()).Return(true);

			Expect.Call(_targetMock2.TargetColor).Return(_targetColorMock2);
			Expect.Call(_targetColorMock2.StandardType).Return(EStandardType.StandardSpectral);

			Expect.Call(_targetMock2.TargetColor).Return(_targetColorMock2);
			Expect.Call(_targetColorMock2.StandardType).Return(EStandardType.StandardSpectral);

			_libraryImportLogicMock2.ValidateAndStoreTargets("changed lib name", importedTargets);

			ReplayAndVerify(() =>
			                {
				                _targetLibraryImporter.ImportFile("some.FILE", _validLibraryNameDeterminerMock);
			                });
		}

		[Test]
		public void TestImportFileG7NotSupported()
		{
			List<Target> importedTargets = new List<Target>();
			importedTargets.Add(_targetMock1);
			importedTargets.Add(_targetMock2);
			SetUpImportTargets("some.FILE", "my imported library", importedTargets, "my imported library");

			Expect.Call(_targetMock1.TargetColor).Return(_targetColorMock1);
			Expect.Call(_targetColorMock1.StandardType).Return(EStandardType.G7);
			Expect.Call(_targetMock1.TargetColor).Return(_targetColorMock1);
			Expect.Call(_targetColorMock1.StandardType).Return(EStandardType.G7);

			// With the G7 licence off, nothing is expected for the second target, so the import
			// must stop at the first G7 target with the G7 message.
			Expect.Call(_configSettingsMock.IsG7Enabled()).Return(false);

			ReplayAndVerify(() =>
			                {
				                try
				                {
					                _targetLibraryImporter.ImportFile("some.FILE", _validLibraryNameDeterminerMock);
					                Assert.Fail("should have thrown");
				                }
				                catch (Exception ex)
				                {
					                Assert.AreEqual(
						                "The importing of G7 targets not supported with current license.  Please contact your vendor for licensing options.",
						                ex.Message);
				                }
			                });
		}
	}
}
