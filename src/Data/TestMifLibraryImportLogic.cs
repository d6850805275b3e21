/*
 * Checks that MifLibraryImportLogic's extension and its prompt, title and progress texts all
 * contain "mif", ignoring case.
 */
using ATSIICore;
using ATSIICore.Targets;
using NUnit.Framework;
using AlraLio.ColorEnumerations;
using AlraLio.Localization;
using AlraLio.Utility;
using AlraLio.Utility.Rhino;

namespace TargetLibrary.Data
{
	[TestFixture]
	public class TestMifLibraryImportLogic : MockTestClass
	{
		private DefaultTargetGenerator _defaultTargetGeneratorMock;
		private IMifAndCxfTargetValidator _mifAndCxfTargetValidatorMock;
		private MifLibraryImportLogic _mifLibraryImportLogic;
		private IPromptForUnknownCalStandard _promptForUnknownStandardMock;

		protected override void SetupImpl()
		{
			_defaultTargetGeneratorMock = Mocks.CreateMock<DefaultTargetGenerator>();
			_mifAndCxfTargetValidatorMock = Mocks.CreateMock<IMifAndCxfTargetValidator>();
			_promptForUnknownStandardMock = Mocks.CreateMock<IPromptForUnknownCalStandard>();
			// Besides the three mocks, the constructor takes the EIllumObs.DE50CIE2 and
			// EDensityStatus.StatusE values. No test here sets expectations, so only the string
			// properties are exercised.
			_mifLibraryImportLogic = new MifLibraryImportLogic(_defaultTargetGeneratorMock,
			                                                   _mifAndCxfTargetValidatorMock, EIllumObs.DE50CIE2,
			                                                   EDensityStatus.StatusE, _promptForUnknownStandardMock);
		}

		[Test]
		public void TestStringMethods()
		{
			// ToLower makes each Contains check ignore case, so both ".MIF" and ".mif" pass.
			Assert.IsTrue(_mifLibraryImportLogic.SupportedExtension.ToLower().Contains("mif"));
			Assert.IsTrue(_mifLibraryImportLogic.PromptMessage.ToLower().Contains("mif"));
			Assert.IsTrue(_mifLibraryImportLogic.PromptTitle.ToLower().Contains("mif"));
			Assert.IsTrue(_mifLibraryImportLogic.ProgressMessage.ToLower().Contains("mif"));
		}
	}
}
