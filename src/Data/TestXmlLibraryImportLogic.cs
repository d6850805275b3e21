/*
 * Checks that XmlLibraryImportLogic reports the ttl extension, and that its prompt, title and
 * progress texts contain "target library", ignoring case.
 */
using ATSIICore;
using ATSIICore.Data;
using ATSIICore.Targets;
using NUnit.Framework;
using AlraLio.Localization;
using AlraLio.Utility;
using AlraLio.Utility.Rhino;

namespace TargetLibrary.Data
{
	[TestFixture]
	public class TestXmlLibraryImportLogic : MockTestClass
	{
		/// <summary>
		/// Its generic arguments must match the constructor parameter exactly: the current Target
		/// array and the LegacyImport Target array.
		/// </summary>
		private ITargetSerializer<Target[], ATSIICore.LegacyImport.Target[]> _targetSerializerMock;
		private ILibraryImportSupportModel _libraryImportSupportModelMock;
		private TargetImportLogic _targetImportLogicMock;
		private XmlLibraryImportLogic _xmlLibraryImportLogic;
		private IImportTargetColorDataConverter _targetColorDataConverterMock;
		private IImportTargetDuplicateNameChecker _targetDuplicateNameCheckerMock;
		private IPromptForUnknownCalStandard _promptForUnknownCalSpace;

		protected override void SetupImpl()
		{
			_targetSerializerMock = Mocks.CreateMock<ITargetSerializer<Target[], ATSIICore.LegacyImport.Target[]>>();
			_libraryImportSupportModelMock = Mocks.CreateMock<ILibraryImportSupportModel>();
			_targetImportLogicMock = Mocks.CreateMock<TargetImportLogic>();
			_targetColorDataConverterMock = Mocks.CreateMock<IImportTargetColorDataConverter>();
			_targetDuplicateNameCheckerMock = Mocks.CreateMock<IImportTargetDuplicateNameChecker>();
			_promptForUnknownCalSpace = Mocks.CreateMock<IPromptForUnknownCalStandard>();
			// The constructor takes the serializer, support model, import logic, color data
			// converter, duplicate name checker and unknown standard prompt, in that order. No
			// expectations are set, because only the string properties are tested.
			_xmlLibraryImportLogic = new XmlLibraryImportLogic(_targetSerializerMock, _libraryImportSupportModelMock,
			                                                   _targetImportLogicMock, _targetColorDataConverterMock,
			                                                   _targetDuplicateNameCheckerMock, _promptForUnknownCalSpace);
		}

		[Test]
		public void TestStringMethods()
		{
			// ToLower makes each Contains check ignore case.
			Assert.IsTrue(_xmlLibraryImportLogic.SupportedExtension.ToLower().Contains("ttl"));
			Assert.IsTrue(_xmlLibraryImportLogic.PromptMessage.ToLower().Contains("target library"));
			Assert.IsTrue(_xmlLibraryImportLogic.PromptTitle.ToLower().Contains("target library"));
			Assert.IsTrue(_xmlLibraryImportLogic.ProgressMessage.ToLower().Contains("target library"));
		}
	}
}
