/*
 * Drives the stored-target path that the program uses. CGATS files become targets through
 * CGATSTargetImporter, and targets are saved into a ColorDataStore through TargetLibraryModel.
 * From there they are written as .ttl XML and read back through XmlLibraryImportLogic. .mif files
 * are read through MifLibraryImportLogic, with the calibration-space prompt mocked. SetupImpl
 * builds the settings and generator that ImportCgats and the round trip share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ATSIICore;
using ATSIICore.Calculations;
using ATSIICore.Data;
using ATSIICore.DefaultSettings;
using ATSIICore.TargetTolerance;
using ATSIICore.Targets;
using NUnit.Framework;
using AlraLio.ColorEnumerations;
using AlraLio.Utility.Application;
using AlraLio.Utility.Rhino;

namespace TargetLibrary.Data
{
	/// <summary>The store, the .ttl format and the .mif and CGATS readers, joined as Program joins them.</summary>
	[TestFixture]
	public class TestStoreAndFormats : MockTestClass
	{
		/// <summary>
		/// This path is relative to the process's current directory, not to BaseDirectory as in
		/// TestCxfReaders. The tests therefore expect to start two folders below the one that holds
		/// UnitTestFiles.
		/// </summary>
		private const string CgatsFile = @"..\..\UnitTestFiles\CgatsTest.txt";
		private const DeviceMeasurementCondition M1 = DeviceMeasurementCondition.M1;
		private DefaultSettingsDataSource _settings;
		private DefaultTargetGenerator _generator;

		protected override void SetupImpl()
		{
			_settings = new DefaultSettingsDataSource(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefaultSettings.ini"));
			_generator = new DefaultTargetGenerator(new DefaultTargetFactory(_settings, new DefaultValidPrintContrast()), new TarTolTargetCalculator(1));
		}

		private List<Target> ImportCgats(bool isG7)
		{
			string libraryName;
			// The importer's third argument, the model, is null because importing needs none; the
			// round trip stores through a second importer that is given the model. The reported
			// library name is CgatsTest.txt without its extension.
			var targets = new CGATSTargetImporter(_settings, _generator, null).ImportTargets(CgatsFile, out libraryName, isG7);
			Assert.AreEqual("CgatsTest", libraryName);
			return targets;
		}

		[Test]
		public void TestTtlRoundTrip()
		{
			var store = new ColorDataStore();
			var serializer = new TtlTargetSerializer();
			// This model gets the .ttl serializer and no CxF3 builder, the reverse of the model in
			// TestCxfReaders.
			var model = new TargetLibraryModel(new ColorDataStoreFactory(store), store, EIllumObs.D50_2, EDensityStatus.DS_T, serializer,
				new ConfigurationSettings(), null, new TargetImportLogic(), EApplicationType.InkAccess, new List<string>());
			var targets = ImportCgats(false);
			// These are 31 values from 10 to 85 in steps of 2.5. They are later compared with
			// CollectionAssert, which has no tolerance, so the spectra must survive .ttl exactly.
			var refls = Enumerable.Range(0, 31).Select(i => 10.0 + i * 2.5).ToList();
			targets.Add(_generator.GenerateDefaultTargetInkForTargetColor(TargetColor.CreateSolid("Spot", null, 0, null,
				new List<ColorData> { new ColorData(refls.ToArray(), EIllumObs.D50_2, EDensityStatus.DS_T, ECalSpaceType.XRGA, M1) })));
			// The .ttl import stores colours with their own data first, so Lib A is filled in that order too.
			targets = targets.OrderBy(t => t.TargetColor.ColorDataList.Count == 0).ToList();
			// This importer stores through the model, and the model writes into the same store
			// that the asserts below read.
			new CGATSTargetImporter(_settings, _generator, model).ValidateAndStoreTargets("Lib A", targets);
			model.WriteLibrary("Lib A", "TestLibA.ttl");
			// Every Color element's group attribute must read Lib A. The Replace comparison
			// further down relies on the library name appearing only as these quoted values.
			CollectionAssert.AreEqual(new[] { "Lib A" },
				XDocument.Load("TestLibA.ttl").Descendants("Color").Select(c => (string)c.Attribute("group")).Distinct().ToArray());

			var logic = new XmlLibraryImportLogic(serializer, model, new TargetImportLogic(), new ImportTargetColorDataConverter(),
				new ImportTargetDuplicateNameChecker(store, null), new PromptForUnknownCalStandard());
			string libraryName;
			// ImportTargets only reads the file and reports Lib A from it. The targets are then
			// stored under Lib B, so both libraries sit in one store.
			var imported = logic.ImportTargets("TestLibA.ttl", out libraryName);
			Assert.AreEqual("Lib A", libraryName);
			logic.ValidateAndStoreTargets("Lib B", imported);

			// Lib B must list the names in the order the targets were stored into Lib A, which is
			// why the list was sorted before storing.
			CollectionAssert.AreEqual(targets.Select(t => t.TargetColor.ColorName).ToArray(), store.ListTargetNames("Lib B"));
			foreach (var target in targets)
			{
				var copy = store.LoadTarget(target.TargetColor.ColorName, "Lib B");
				Assert.AreEqual(target.GetType(), copy.GetType());
				Assert.AreEqual(target.TargetColor.ColorType, copy.TargetColor.ColorType);
				// Only the L* aim under M1 is compared for each target; its type and colour type
				// are checked above.
				Assert.AreEqual(target.GetTarTolData(target.TargetColor, EAttributeType.Lstar, M1).Target,
					copy.GetTarTolData(copy.TargetColor, EAttributeType.Lstar, M1).Target);
			}
			var spot = store.LoadTarget("Spot", "Lib B").TargetColor.ColorDataList.Single();
			CollectionAssert.AreEqual(refls, spot.GetRefls());
			Assert.AreEqual(ECalSpaceType.XRGA, spot.GetCalibrationSpaceType());
			model.WriteLibrary("Lib B", "TestLibB.ttl");
			// Writing Lib B must give, character for character, the text of Lib A with only the
			// quoted library name changed. This shows the read-back kept everything the writer
			// emits.
			Assert.AreEqual(File.ReadAllText("TestLibA.ttl").Replace("\"Lib A\"", "\"Lib B\""), File.ReadAllText("TestLibB.ttl"));
			// Deleting a library deletes every kind of target it holds, and then the library.
			model.RemoveLibraryItem("Lib A");
			// IsLastRemoveComplete reports on the removal just made; once it is complete, the
			// store holds only Lib B.
			Assert.IsTrue(model.IsLastRemoveComplete());
			CollectionAssert.AreEqual(new[] { "Lib B" }, store.ListTargetLibraryNames());
		}

		[Test]
		public void TestMifImport()
		{
			// In record mode, Initialize and PromptForColor("Blue 02") are the expected calls, and
			// the prompt answers UNKNOWN. Blue 02 is then missing from the result, so an UNKNOWN
			// answer drops that colour.
			var prompt = Mocks.CreateMock<IPromptForUnknownCalStandard>();
			prompt.Initialize();
			Expect.Call(prompt.PromptForColor("Blue 02")).Return(ECalSpaceType.UNKNOWN);
			ReplayAndVerify(() =>
			{
				string libraryName;
				// The validator is null, so this call only reads the file and returns targets;
				// nothing is stored.
				var targets = new MifLibraryImportLogic(_generator, null, EIllumObs.D50_2, EDensityStatus.DS_T, prompt)
					.ImportTargets(@"..\..\UnitTestFiles\ThreeStandards.mif", out libraryName);
				Assert.AreEqual("Mif Test Library", libraryName);
				CollectionAssert.AreEqual(new[] { "Red 01", "Green 03" }, targets.Select(t => t.TargetColor.ColorName).ToArray());
				// Band 30 of Red 01 must read exactly 88.0; no tolerance is given.
				Assert.AreEqual(88.0, targets[0].TargetColor.ColorDataList[0].GetRefls(30));
				Assert.AreEqual(ECalSpaceType.XRGA, targets[0].TargetColor.GetCalibrationSpaceType());
				Assert.AreEqual(ECalSpaceType.CGATS5OnLab, targets[1].TargetColor.GetCalibrationSpaceType());
			});
		}

		[Test]
		public void TestCgatsImport()
		{
			var targets = ImportCgats(false);
			// No MY overprint and no 75/66/66 gray balance patch in the file, so those targets are left out.
			CollectionAssert.AreEqual(new[] { "Paper", "Cyan", "Magenta", "Yellow", "Black", "Cyan+Magenta+Yellow",
				"Cyan_50%+Magenta_40%+Yellow_40%", "Cyan_25%+Magenta_19%+Yellow_19%", "Cyan+Magenta", "Cyan+Yellow" },
				targets.Select(t => t.TargetColor.ColorName).ToArray());
			// The indices follow the name list above: 0 is Paper, 1 Cyan, 6 the 50/40/40 gray
			// balance and 9 Cyan+Yellow.
			Assert.AreEqual(-2.0, ((TargetPaper)targets[0]).GetPaperBTarTol(M1).Target);
			Assert.AreEqual(-37.0, ((TargetInk)targets[1]).GetSolidTarTol(EAttributeType.Astar, M1).Target);
			// GetTintTarTol(50, ...) asks for Cyan's 50% tint, whose L* aim is 74.
			Assert.AreEqual(74.0, ((TargetInk)targets[1]).GetTintTarTol(50, EAttributeType.Lstar, M1).Target);
			Assert.AreEqual(57.5, ((TargetGrayBalance)targets[6]).GetGrayBalanceLTarTol(M1).Target);
			Assert.AreEqual(27.0, ((TargetOverprint)targets[9]).GetOverprintBTarTol(M1).Target);
		}

		[Test]
		public void TestCgatsImportG7()
		{
			// The same file is imported with the G7 flag set, so the targets are marked G7 and
			// carry neutral-density aims.
			var targets = ImportCgats(true);
			var cyan = (TargetInk)targets[1];
			Assert.AreEqual(EStandardType.G7, cyan.TargetColor.StandardType);
			Assert.AreEqual(5.0, cyan.GetSolidTarTol(EAttributeType.deltaE, M1).ControlTolerance);
			Assert.AreEqual(2.5, cyan.GetSolidTarTol(EAttributeType.deltaE, M1).ActionTolerance);
			// targets[4] is Black; the neutral-density aim of its 50% tint is compared to six
			// decimals.
			Assert.AreEqual(0.528274, ((TargetInk)targets[4]).GetTintTarTol(50, EAttributeType.NeutralDensity, M1).Target, 1e-6);
			var grayBalance = ((TargetGrayBalance)targets[6]).GetGrayBalanceNeutralDensityTarTol(M1);
			Assert.AreEqual(0.537107, grayBalance.Target, 1e-6);
			// The default gray balance carries a neutral-density aim, so its tolerance is half the density span of L* -dl..+dl.
			Assert.AreEqual(0.053208, grayBalance.ControlTolerance, 1e-6);
		}
	}
}
