/*
 * Manages target libraries, which are stored as template colour groups in a colour data source. It
 * lists, creates, renames and removes these groups, and exports a group's targets through a target
 * serializer or as a CxF palette. The constructor gets the colour data source from a factory and
 * keeps the other collaborators. GetItemNames, GetSelectedLibraryName and CanExportSelectedItem
 * read a cached group list that only ReloadItemNames refills. Export loads every target the target
 * data source names for the library, may drop unsupported types, then serializes the array or
 * turns one colour entry per target into CxF samples. Nested NUnit tests drive the model through
 * hand-written fakes and Rhino Mocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ATSIICore;
using ATSIICore.ColorLibrary;
using ATSIICore.DefaultSettings;
using ATSIICore.Inks;
using ATSIICore.Library.Model;
using ATSIICore.Targets;
using ATSIICore.TargetTolerance;
using ATSIICore.Data;
using ColorBar;
using NUnit.Framework;
using Rhino.Mocks;
using AlraLio.ColorEnumerations;
using AlraLio.ColorEnumerations.ColorStructs;
using AlraLio.Localization;
using AlraLio.Utility;
using AlraLio.Utility.Application;
using AlraLio.Utility.Cxf;
using AlraLio.Utility.CxF2;
using AlraLio.Utility.Rhino;


namespace TargetLibrary.Data
{
	public class TargetLibraryModel : LibraryModel, ILibraryImportSupportModel
	{
		/// <summary>
		/// Created by the factory in the public constructor; left null by the protected
		/// parameterless constructor, which IsPantoneLive checks for.
		/// </summary>
		private readonly ColorDataSource m_colorDataSource;
		private readonly ITargetDataSource _targetDataSource;
		private readonly ITargetSerializer<Target[], ATSIICore.LegacyImport.Target[]> _targetsSerializer;
		private readonly IConfigurationSettings m_configurationSettings;
		private readonly ICxfPaletteBuilder m_cxfPaletteBuilder;
		private readonly TargetImportLogic _targetImportLogic;
		/// <summary>
		/// Cached, filtered snapshot of the colour groups; it changes only when ReloadItemNames
		/// runs, so groups added to the data source stay invisible until then.
		/// </summary>
		private List<TemplateColorGroup> m_alItems;
		/// <summary>
		/// Result of the most recent RemoveLibraryItem; false before any removal has run.
		/// </summary>
		private bool m_bLastRemoveComplete;
		/// <summary>
		/// Palette OIDs the user subscribes to. The reference is kept as given, so later changes
		/// the caller makes to this list affect the next ReloadItemNames.
		/// </summary>
		private readonly IList<string> _plSubscriptions;

		public TargetLibraryModel(ColorDataSourceFactory factory, ITargetDataSource targetDataSource,
			EIllumObs illumObs, EDensityStatus densityStatus,
			ITargetSerializer<Target[], ATSIICore.LegacyImport.Target[]> targetsSerializer,
			IConfigurationSettings configurationSettings, ICxfPaletteBuilder cxfPaletteBuilder,
			TargetImportLogic targetImportLogic, EApplicationType applicationType, IList<string> plSubscriptions)
		{
			// The illuminant/observer, density status and application type are used only here, to
			// pick the colour data source; the model keeps none of them.
			m_colorDataSource = factory.CreateTemplateColorDataSource(illumObs, densityStatus, applicationType);
			_targetDataSource = targetDataSource;
			_targetsSerializer = targetsSerializer;
			m_configurationSettings = configurationSettings;
			m_cxfPaletteBuilder = cxfPaletteBuilder;
			_targetImportLogic = targetImportLogic;

			// Starts empty, so until ReloadItemNames runs, GetItemNames returns nothing and
			// GetSelectedLibraryName has nothing to index.
			m_alItems = new List<TemplateColorGroup>();
			_plSubscriptions = plSubscriptions;
		}

		#region Unit Tests

		/// <summary>
		/// Being nested, these tests can read the model's private fields, such as m_colorDataSource
		/// and m_alItems, directly.
		/// </summary>
		[TestFixture]
		public class TargetLibraryModelTest : MockTestClass
		{
			#region Mocks

			[Serializable]
			public class ValidPrintContrastMock : IValidPrintContrast
			{
				/// <summary>
				/// Accepts exactly one tint, 75: IsValidPrintContrast(75) is true and
				/// IsValidPrintContrast(50) is false.
				/// </summary>
				public bool IsValidPrintContrast(int iTint)
				{
					return iTint == 75;
				}
			}

			public class DefaultSettingsDataSourceMock : IDefaultSettingsDataSource
			{
				public int GetDefaultPrintContrast()
				{
					return -1;
				}

				public GrayBalanceTintValues LoadDefaultGrayBalancePercents(EGrayBalanceType eGrayBalanceType)
				{
					// Records the requested gray balance type so a test can check which type was
					// asked for, then returns whatever tint values a test put in the public field.
					m_LoadDefaultGrayBalancePercentsEGrayBalanceType = eGrayBalanceType;
					return m_LoadDefaultGrayBalancePercentsGrayBalanceTintValues;
				}

				public ATSIICore.EDeltaECalculation DefaultDeltaECalculation
				{
					get
					{
						return m_eDeltaECalculation;
					}
					set
					{
						m_eDeltaECalculation = value;
					}
				}

				public TarTolData LoadDefaultTargetTolerance(EAttributeType eAttributeType, EPatchType ePatchType)
				{ 
					return m_LoadDefaultTargetToleranceTarTolData;
				}

				public TarTolData LoadDefaultTargetTolerance(EAttributeType eAttributeType, EPatchType ePatchType, DeviceMeasurementCondition mc)
				{ 
					return new TarTolData();
				}

				public List<TarTolData> LoadDefaultTargetToleranceList(EAttributeType eAttributeType, EPatchType ePatchType, IList<DeviceMeasurementCondition> availableMeasConds )
				{
					return new List<TarTolData>();
				}

				public int[] m_arrLoadDefaultTintPercents = { 25, 50, 75 };
				public GrayBalanceTintValues m_LoadDefaultGrayBalancePercentsGrayBalanceTintValues;
				public ATSIICore.Targets.EGrayBalanceType m_LoadDefaultGrayBalancePercentsEGrayBalanceType;
				public ATSIICore.EDeltaECalculation m_eDeltaECalculation;

				public void StoreDefaultTintPercents(int[] arrPercents)
				{
				}

				public int[] LoadDefaultTintPercents()
				{ 
					return m_arrLoadDefaultTintPercents;
				}

				public TarTolData m_LoadDefaultTargetToleranceTarTolData = new TarTolData(1,2,3,DeviceMeasurementCondition.BestMatch);

				public void StoreDefaultTargetTolerance(TarTolData tarTolData, EAttributeType eAttributeType, EPatchType ePatchType)
				{
				}

				public void StoreDefaultGrayBalancePercents(GrayBalanceTintValues tGrayBalanceTintValues, EGrayBalanceType eGrayBalanceType)
				{
				}

				List<TarTolData> IDefaultSettingsDataSource.LoadDefaultTargetTolerance(EAttributeType eAttributeType, EPatchType ePatchType)
				{
					return new List<TarTolData>();
				}



			}



			/// <summary>
			/// Ignores every argument and returns the one injected fake, so the test and the model
			/// share the same ColorDataSourceMock instance and the test can inspect what the model
			/// did to it.
			/// </summary>
			public class ColorDataSourceFactoryMock : ColorDataSourceFactory
			{
				public ColorDataSourceMock m_source; 
				public ColorDataSourceFactoryMock(ColorDataSourceMock source)
				{
					m_source = source;
				}

				public override ColorDataSource CreateTemplateColorDataSource(EIllumObs illumObs, EDensityStatus densityStatus, EApplicationType applicationType)
				{
					return m_source;
				}
			}

			public class ColorDataSourceMock : ColorDataSource
			{
				public override int AddColor(string strGroupName, Ink ink)
				{
					return 0;
				}

				public string ColorGroupName;
				public string PLPaletteOID;
				public int PLVersion;
				public DateTime? PLExpiration;
				public int PLStatus;
					
				/// <summary>
				/// Stores every argument in a public field so TestCreateTargetLibrary can check
				/// exactly what CreateTargetLibrary passed on.
				/// </summary>
				public override int AddColorGroup(string colorGroupName, string plPaletteOID, int plVersion, DateTime? plExpiration, int plStatus)
				{
					ColorGroupName = colorGroupName;
					PLPaletteOID = plPaletteOID;
					PLVersion = plVersion;
					PLExpiration = plExpiration;
					PLStatus = plStatus;
					return 0;
				}

				public override void DeleteColor(string strColorGroupName, string strColorName)
				{
					var colorkey = new ColorKey(strColorName, strColorGroupName);
					m_DeleteColor.Add(colorkey);
				}

				public ArrayList m_DeleteColor = new ArrayList();
				private bool m_bCanDeleteColor = true;

				public override bool CanDeleteColor(string strColorGroupName, string strColorName)
				{
					// Flips on each call before returning, starting from true, so calls answer
					// false, true, false, true and so on; six calls, one per patch type, therefore
					// allow three deletions.
					m_bCanDeleteColor = !m_bCanDeleteColor;
					return m_bCanDeleteColor;
				}

				public override bool CanDeleteColorGroup(string strColorGroupName)
				{
					return m_bCanDeleteColorGroup;
				}

				public bool m_bCanDeleteColorGroup = false;

				public override void DeleteColorGroup(string strColorGroupName)
				{
					m_strDeleteColorGroup = strColorGroupName;
				}

				public override void DeletePantoneLiveColorGroups()
				{
				}

				public override void InvalidatePantoneLiveColorGroups()
				{
				}

				public string m_strDeleteColorGroup;


				public override List<TemplateColorGroup> ListColorGroups()
				{
					return m_arrColorGroups;
				}

				public List<TemplateColorGroup> m_arrColorGroups = new List<TemplateColorGroup>();

				public override TemplateColorGroup LoadTemplateColorGroup(string colorGroupName)
				{
					return null;
				}

				public override ArrayList ListInkNames(string strColorGroupName)
				{
					return null;
				}

				public ArrayList m_alListTargetColorNamesPatchTypes = new ArrayList();
		
				/// <summary>
				/// Logs each patch type it is asked for and always returns a single name, "Red", so
				/// RemoveLibraryItem's six calls leave six logged types and six candidate
				/// deletions.
				/// </summary>
				public override ArrayList ListTargetColorNames(string strColorGroupName, EPatchType ePatchType)
				{
					m_alListTargetColorNamesPatchTypes.Add(ePatchType);
					return new ArrayList{"Red"};
				}

				public override Ink LoadInk(string strColorGroupName, string strColorName)
				{
					return null;
				}

				public override InkDefinition LoadInkDefinition(string name)
				{
					return null;
				}

				public override TargetColor LoadTargetColor(string strColorName, string strColorGroupName)
				{
					return null;
				}

				public override int RenameTargetColor(string strColorGroupName, string strColorName, string strNewColorName)
				{
					return 0;
				}

				public override TargetColor LoadTargetColor(Guid plGuid)
				{
					return null;
				}

				public override int RenameColorGroup(string strCurrentName, string strNewName)
				{
					m_strRenameColorGroupCurrent = strCurrentName;
					m_strRenameColorGroupNew = strNewName;
					return 0;
				}

				public string m_strRenameColorGroupCurrent;
				public string m_strRenameColorGroupNew;

				public override int StoreInkDefinition(InkDefinition inkDefn)
				{
					return 0;
				}

				public override bool HasTargetColor(string strColorName, string strColorGroupName)
				{
					return true;
				}

				public override IList<TemplateColorGroup> GetTemplateColorGroups()
				{
					return null;
				}

				public override void UpdateColorGroup(int coGrId, string colorGroupName, string plPaletteOID, int plVersion,
				                                      DateTime? plExpiration, int plStatus)
				{
				}
			}
			#endregion

			private ColorDataSourceMock m_colorDataSourceMock;
			private ITargetDataSource _targetDataSourceMock;
			private ITargetSerializer<Target[], ATSIICore.LegacyImport.Target[]> _targetsSerializerMock;
			private IConfigurationSettings _configurationSettingsMock;
			private ICxfPaletteBuilder _cxfPaletteBuilderMock;
			private TargetLibraryModel m_model;
			private Target _targetMock1;
			private Target _targetMock2;
			private TargetImportLogic _targetImportLogicMock;

			/// <summary>
			/// Rebuilds the fakes and the model before each test. The model gets an empty
			/// subscription list, so only groups without a palette OID survive ReloadItemNames.
			/// </summary>
			protected override void SetupImpl()
			{
				m_colorDataSourceMock = new ColorDataSourceMock();
				_targetDataSourceMock = Mocks.CreateMock<ITargetDataSource>();
				_targetsSerializerMock = Mocks.CreateMock<ITargetSerializer<Target[], ATSIICore.LegacyImport.Target[]>>();
				_configurationSettingsMock = Mocks.CreateMock<IConfigurationSettings>();
				_cxfPaletteBuilderMock = Mocks.CreateMock<ICxfPaletteBuilder>();
				_targetImportLogicMock = Mocks.CreateMock<TargetImportLogic>();
				m_model = new TargetLibraryModel(new ColorDataSourceFactoryMock(m_colorDataSourceMock), _targetDataSourceMock, EIllumObs.D50_2, EDensityStatus.Status_T, _targetsSerializerMock, _configurationSettingsMock, _cxfPaletteBuilderMock, _targetImportLogicMock, EApplicationType.InkAccess, new List<string>());
				// Fills the model's cached list from the fake, which is empty at this point; tests
				// that add groups must reload again before they select by index.
				m_model.ReloadItemNames();
				_targetMock1 = Mocks.CreateMock<Target>();
				_targetMock2 = Mocks.CreateMock<Target>();
			}

			[Test]
			public void TestConstructor()
			{
				m_model = new TargetLibraryModel(new ColorDataSourceFactoryMock(m_colorDataSourceMock), _targetDataSourceMock, EIllumObs.D50_2, EDensityStatus.Status_T, _targetsSerializerMock, _configurationSettingsMock, _cxfPaletteBuilderMock, _targetImportLogicMock, EApplicationType.InkAccess, new List<string>());
				// Reads private fields directly to confirm the factory's source was stored and
				// that the item cache starts empty.
				Assert.IsNotNull(m_model.m_colorDataSource);
				Assert.IsNotNull(m_model.m_alItems);
				Assert.AreEqual(0, m_model.m_alItems.Count);
			}

			[Test]
			public void TestGetLibraryType()
			{
				// Depends on the resource bundle mapping the TargetLibrary.Name key to this text.
				Assert.AreEqual("Target Library", m_model.GetLibraryType());
			}

			[Test]
			public void TestGetFileFilterStringExport()
			{
				// No IsMIFEnabled expectation is set here: for export the && short-circuits, so
				// the configuration is never consulted.
				Assert.AreEqual("Target Tolerance Library files (*.ttl)|*.ttl|CxF3 Files (*.cxf)|*.cxf", m_model.GetFileFilterString(false));
			}

			[Test]
			public void TestGetFileFilterStringImportMIFDisabled()
			{
				// Records the single IsMIFEnabled call the import branch makes; with false the Mif
				// pair is left out of the filter.
				Expect.Call(_configurationSettingsMock.IsMIFEnabled()).Return(false);
				ReplayAndVerify(() => {
					  Assert.AreEqual("Target Tolerance Library files (*.ttl)|*.ttl|CxF, CxF2 and CxF3 Files (*.cxf)|*.cxf|CGATS Files (*.txt)|*.txt", m_model.GetFileFilterString(true));
				  });
			}

			[Test]
			public void TestGetFileFilterStringImportMIFEnabled()
			{
				Expect.Call(_configurationSettingsMock.IsMIFEnabled()).Return(true);
				ReplayAndVerify(() => {
					  Assert.AreEqual("Target Tolerance Library files (*.ttl)|*.ttl|Mif Files (*.mif)|*.mif|CxF, CxF2 and CxF3 Files (*.cxf)|*.cxf|CGATS Files (*.txt)|*.txt", m_model.GetFileFilterString(true));
				  });
			}

			[Test]
			public void TestRemoveLibraryItemCanRemove()
			{
				m_colorDataSourceMock.m_bCanDeleteColorGroup = true;

				// The fake allows group deletion, so the group is deleted after the per-type
				// colour removal.
				m_model.RemoveLibraryItem("removedName");

				Assert.AreEqual("removedName", m_colorDataSourceMock.m_strDeleteColorGroup);
				AssertRemoveTargets("removedName");
				Assert.IsTrue(m_model.IsLastRemoveComplete());
			}

			private void AssertRemoveTargets(string strLibName)
			{
				// Checks that the six patch types are walked in this fixed order and that the
				// alternating CanDeleteColor answers let exactly three "Red" deletions through.
				Assert.AreEqual(6, m_colorDataSourceMock.m_alListTargetColorNamesPatchTypes.Count);
				Assert.AreEqual(EPatchType.General, m_colorDataSourceMock.m_alListTargetColorNamesPatchTypes[0]);
				Assert.AreEqual(EPatchType.Overprint, m_colorDataSourceMock.m_alListTargetColorNamesPatchTypes[1]);
				Assert.AreEqual(EPatchType.Solid, m_colorDataSourceMock.m_alListTargetColorNamesPatchTypes[2]);
				Assert.AreEqual(EPatchType.Highlight, m_colorDataSourceMock.m_alListTargetColorNamesPatchTypes[3]);
				Assert.AreEqual(EPatchType.VLVU, m_colorDataSourceMock.m_alListTargetColorNamesPatchTypes[4]);
				Assert.AreEqual(EPatchType.Fogging, m_colorDataSourceMock.m_alListTargetColorNamesPatchTypes[5]);


				Assert.AreEqual(3, m_colorDataSourceMock.m_DeleteColor.Count);
				Assert.AreEqual(new ColorKey("Red", strLibName), m_colorDataSourceMock.m_DeleteColor[0]);
				Assert.AreEqual(new ColorKey("Red", strLibName), m_colorDataSourceMock.m_DeleteColor[1]);
				Assert.AreEqual(new ColorKey("Red", strLibName), m_colorDataSourceMock.m_DeleteColor[2]);
			}

			[Test]
			public void TestRemoveLibraryItemCannotRemove()
			{
				m_colorDataSourceMock.m_bCanDeleteColorGroup = false;

				// Even when the group itself cannot be deleted, its deletable colours are still
				// removed first, as AssertRemoveTargets confirms.
				m_model.RemoveLibraryItem("removedName");

				AssertRemoveTargets("removedName");
				Assert.IsNull(m_colorDataSourceMock.m_strDeleteColorGroup);
				Assert.IsFalse(m_model.IsLastRemoveComplete());
			}

			[Test]
			public void TestGetItemNames()
			{
				// Relies on NUnit comparing the two collections element by element; both are empty
				// after SetupImpl.
				Assert.AreEqual(m_model.GetItemNames(), m_model.m_alItems);
			}

			[Test]
			public void TestReloadItemNames()
			{
				m_model.ReloadItemNames();
				// The fake's list holds no groups with a palette OID, so the filter keeps every
				// entry and the cache equals the source list.
				Assert.AreEqual(m_colorDataSourceMock.m_arrColorGroups, m_model.m_alItems);
			}

			[Test]
			public void TestRenameLibraryItem()
			{
				m_model.RenameLibraryItem("blah", "notBlah");
				Assert.AreEqual("blah", m_colorDataSourceMock.m_strRenameColorGroupCurrent);
				Assert.AreEqual("notBlah", m_colorDataSourceMock.m_strRenameColorGroupNew);
			}

			[Test]
			[ExpectedException(typeof(ArgumentNullException))]
			public void TestCreateTargetLibraryNull()
			{
				// A null name is rejected before the data source is touched.
				m_model.CreateTargetLibrary(null, null, 0, null, 0);
			}

			[Test]
			public void TestCreateTargetLibrary()
			{
				m_model.CreateTargetLibrary("hello", null, 0, null, 0);

				Assert.AreEqual("hello", m_colorDataSourceMock.ColorGroupName);
				Assert.AreEqual(null, m_colorDataSourceMock.PLPaletteOID);
				Assert.AreEqual(0, m_colorDataSourceMock.PLVersion);
				Assert.AreEqual(null, m_colorDataSourceMock.PLExpiration);
			}

			[Test]
			public void TestWriteLibrary()
			{
				// With checkSupportedTypes false, the setup expects no IsTargetTypeSupported
				// calls, because the plain writer skips that check.
				SetUpGetLibraryTargetsToWrite("Some Lib", true, true, false);

				// Called in record mode only to register the expectation; the Do callback below
				// then checks the real arguments when the model calls it.
				_targetsSerializerMock.Serialize(null, null);
				LastCall.IgnoreArguments().Do(
					(SerializeTargetsDelegate)
					((paramTargets, paramFileName) => {
						// Both loaded targets are expected, in the order they were loaded, even
						// though both share the name "Target 1".
						Assert.AreEqual(2, paramTargets.Length);
						Assert.AreSame(_targetMock1, paramTargets[0]);
						Assert.AreSame(_targetMock2, paramTargets[1]);
						Assert.AreSame("some file name", paramFileName);
					}));

				ReplayAndVerify(() => {
				                 	m_model.WriteLibrary("Some Lib", "some file name");
				                 });
			}

			/// <summary>
			/// Matches Serialize's signature so Rhino Mocks can run the lambda in place of the
			/// call.
			/// </summary>
			private delegate void SerializeTargetsDelegate(Target[] objectToSerialize, string fileName);

			[Test]
			public void TestStoreTarget()
			{
				// Records the expected forwarding call; the test passes only if the model passes
				// the same target on.
				_targetDataSourceMock.StoreTarget(_targetMock1);

				ReplayAndVerify(() => {
									m_model.StoreTarget(_targetMock1);
								});
			}

			[Test]
			public void TestCanExportSelectedItemEmptyLibrary()
			{
				m_colorDataSourceMock.m_arrColorGroups.Add(new TemplateColorGroup{Name="Library 1"});
				m_colorDataSourceMock.m_arrColorGroups.Add(new TemplateColorGroup{Name="Library 2"});
				// Selects by index into the list cached by the reload, so the reload follows the adds.
				m_model.ReloadItemNames();
				// Index 0 selects "Library 1", whose target list is empty, so export is not
				// possible.
				m_model.ItemListIndex = 0;
				Expect.Call(_targetDataSourceMock.ListTargetNames("Library 1")).Return(new ArrayList());

				ReplayAndVerify(()=>
				{
					Assert.IsFalse(m_model.CanExportSelectedItem);
				});
			}

			[Test]
			public void TestCanExportSelectedItem()
			{
				m_colorDataSourceMock.m_arrColorGroups.Add(new TemplateColorGroup { Name = "Library 1" });
				m_colorDataSourceMock.m_arrColorGroups.Add(new TemplateColorGroup { Name = "Library 2" });
				m_model.ReloadItemNames();
				// Index 1 selects "Library 2", which has one target, so export is possible.
				m_model.ItemListIndex = 1;
				var targets = new ArrayList();
				targets.Add("Target 1");
				Expect.Call(_targetDataSourceMock.ListTargetNames("Library 2")).Return(targets);

				ReplayAndVerify(() =>
				{
					Assert.IsTrue(m_model.CanExportSelectedItem);
				});
			}

			[Test]
			public void TestWriteLibraryCxf1ValidTarget()
			{
				// The first target is reported as unsupported, so it is dropped before conversion
				// and its TargetColor is never read; only the second target yields a sample.
				SetUpGetLibraryTargetsToWrite("Some Lib", false, true, true);

				// The loop under test walks the colour's whole ColorData list, so the colour and its
				// data are real objects with one Lab entry.
				var colorData2 = new ColorData(new CIELABCOORD(5, 6, 7), EIllumObs.D50_2, EDensityStatus.Status_T, ECalSpaceType.Lab, DeviceMeasurementCondition.M0);
				Expect.Call(_targetMock2.TargetColor).Return(TargetColor.CreateSolid("second color", null, 0, null, new List<ColorData> { colorData2 }));

				_cxfPaletteBuilderMock.Write(null, null);
				LastCall.IgnoreArguments().Do(
					(WriteDelegate)
					((cxfPalette, pFileName) => {
						Assert.AreSame("Some Lib", cxfPalette.PaletteName);
						var cxfSamples = cxfPalette.Samples;
						Assert.AreEqual(1, cxfSamples.Length);
						var cxfSamples2 = cxfSamples[0];
						// A Lab-only entry becomes a Lab sample with no reflectances.
						Assert.IsFalse(cxfSamples2.HasReflValues);
						Assert.IsTrue(cxfSamples2.HasLabValues);
						Assert.AreEqual(5, cxfSamples2.LabL);
						Assert.AreEqual(6, cxfSamples2.LabA);
						Assert.AreEqual(7, cxfSamples2.LabB);
						Assert.AreSame("some file name", pFileName);
					}));
				ReplayAndVerify(() => {
									// Whatever ColorDataFor returns for BestMatch, the single
									// entry is written, either as the match or as the first-entry
									// fallback.
									m_model.WriteCxfLibrary("Some Lib", "some file name", DeviceMeasurementCondition.BestMatch);
								});
			}


			[Test]
			public void TestWriteLibraryCxf()
			{
				SetUpGetLibraryTargetsToWrite("Some Lib", true, true, true);

				// Real colours; the second is measured under M1 and M0, and only its M0 entry is written.
				var refls = new[] { 1.0, 2.0, 3.0, 4.0 };
				var colorData1 = new ColorData(refls, EIllumObs.D50_2, EDensityStatus.Status_T, ECalSpaceType.Lab, DeviceMeasurementCondition.M0);
				Expect.Call(_targetMock1.TargetColor).Return(TargetColor.CreateSolid("first color", null, 0, null, new List<ColorData> { colorData1 }));
				var colorData2 = new ColorData(new CIELABCOORD(5, 6, 7), EIllumObs.D65_10, EDensityStatus.Status_T, ECalSpaceType.Lab, DeviceMeasurementCondition.M0);
				var colorData2M1 = new ColorData(new CIELABCOORD(1, 2, 3), EIllumObs.D65_10, EDensityStatus.Status_T, ECalSpaceType.Lab, DeviceMeasurementCondition.M1);
				Expect.Call(_targetMock2.TargetColor).Return(TargetColor.CreateSolid("second color", null, 0, null, new List<ColorData> { colorData2M1, colorData2 }));

				_cxfPaletteBuilderMock.Write(null, null);
				LastCall.IgnoreArguments().Do(
					(WriteDelegate)
					((cxfPalette, pFileName) => {
								Assert.AreSame("Some Lib", cxfPalette.PaletteName);
								var cxfSamples = cxfPalette.Samples;
								Assert.AreEqual(2, cxfSamples.Length);
								var cxfSamples1 = cxfSamples[0];
								// The first colour has reflectances, so its sample carries the
								// same array instance and no Lab values.
								Assert.IsTrue(cxfSamples1.HasReflValues);
								Assert.IsFalse(cxfSamples1.HasLabValues);
								Assert.AreSame(refls, cxfSamples1.ReflValues);
								Assert.AreEqual(EIllumObs.D50_2, cxfSamples1.IllumObs);
								var cxfSamples2 = cxfSamples[1];
								Assert.IsFalse(cxfSamples2.HasReflValues);
								Assert.IsTrue(cxfSamples2.HasLabValues);
								Assert.AreEqual(5, cxfSamples2.LabL);
								Assert.AreEqual(6, cxfSamples2.LabA);
								Assert.AreEqual(7, cxfSamples2.LabB);
								// The sample keeps the illuminant of the M0 entry it came from;
								// the M1 entry at index 0 is skipped because M0 was requested.
								Assert.AreEqual(EIllumObs.D65_10, cxfSamples2.IllumObs);
								Assert.AreSame("some file name", pFileName);
							}));
				ReplayAndVerify(() => {
									m_model.WriteCxfLibrary("Some Lib", "some file name", DeviceMeasurementCondition.M0);
								});
			}

			private void SetUpGetLibraryTargetsToWrite(string libraryName, bool supportFirstTarget, bool supportSecondTarget, bool checkSupportedTypes)
			{
				// The same name is listed twice; Rhino Mocks answers the two identical LoadTarget
				// expectations in recorded order, giving the two different target mocks.
				var targetNames = new ArrayList();
				targetNames.Add("Target 1");
				targetNames.Add("Target 1");
				Expect.Call(_targetDataSourceMock.ListTargetNames(libraryName)).Return(targetNames);
				Expect.Call(_targetDataSourceMock.LoadTarget("Target 1", libraryName)).Return(_targetMock1);
				// The support check is expected only when the code under test asks for it; it is
				// recorded right after each load, which matches the load-then-check order in
				// GetLibraryTargetsToWrite.
				if (checkSupportedTypes) Expect.Call(_targetImportLogicMock.IsTargetTypeSupported(_targetMock1)).Return(supportFirstTarget);
				Expect.Call(_targetDataSourceMock.LoadTarget("Target 1", libraryName)).Return(_targetMock2);
				if (checkSupportedTypes) Expect.Call(_targetImportLogicMock.IsTargetTypeSupported(_targetMock2)).Return(supportSecondTarget);
			}

			private delegate void WriteDelegate(CxfPalette cxfPalette, string fileName);
		}

		#endregion

		#region ILibraryModel Members

		/// <summary>
		/// Adds a new colour group carrying the optional palette metadata, with no targets yet. A
		/// null name throws; an empty name is not checked here. The item cache is not refreshed, so
		/// callers must reload to see the new group.
		/// </summary>
		public virtual void CreateTargetLibrary(string strLibraryName, string plPaletteOID, int plVersion, DateTime? plExpiration, int plStatus)
		{
			if (strLibraryName == null) throw new ArgumentNullException("strLibraryName");
			m_colorDataSource.AddColorGroup(strLibraryName, plPaletteOID, plVersion, plExpiration, plStatus);
		}


		/// <summary>
		/// Delegates straight to the data source; the cached item list keeps the old name until
		/// ReloadItemNames runs.
		/// </summary>
		public override void RenameLibraryItem(string strCurrentName, string strNewName)
		{
			m_colorDataSource.RenameColorGroup(strCurrentName, strNewName);
		}

		/// <summary>
		/// Builds a filter for a file dialog as "label|pattern" pairs joined by '|'. The Mif entry
		/// is offered only for import and only when the configuration enables MIF. Import lists the
		/// older CxF versions and CGATS as well; export lists CxF3 only. Labels come from the resource
		/// bundle, so they follow the current localization.
		/// </summary>
		public override string GetFileFilterString(bool bForImport)
		{
			ResourceBundle resourceBundle = ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary();
			// For import with MIF enabled the result has four label/pattern pairs; for import
			// without MIF it has three; for export it has two, the library format and CxF3.
			return resourceBundle.GetString("Target Tolerance Library files") + " (*.ttl)|*.ttl"
		           + ((bForImport && m_configurationSettings.IsMIFEnabled()) ? ("|" + resourceBundle.GetString("Mif Files") + string.Format(" (*{0})|*{0}", MifLibraryImportLogic.MifExtension)) : string.Empty)
		           + "|" + (bForImport
		                    	? resourceBundle.GetString("CxF, CxF2 and CxF3 Files")
		                    	: resourceBundle.GetString("CxF3 Files")) + string.Format(" (*{0})|*{0}", CxfLibraryImportLogic.CxfExtension)
		           + (bForImport ? "|" + resourceBundle.GetString("CGATS Files") + string.Format(" (*{0})|*{0}", ".txt") : string.Empty);
		}


		/// <summary>
		/// Copies only the names out of the cache into a fresh ArrayList, so callers can change the
		/// result without touching the cache.
		/// </summary>
		public override ArrayList GetItemNames()
		{
			var alReturn = new ArrayList();
			foreach (string name in m_alItems.Select(m => m.Name))
			{
				alReturn.Add(name);
			}
			return alReturn;
		}


		public override void ReloadItemNames()
		{
			// Keeps local groups, whose palette OID is null, and subscribed palette groups. For
			// example, with subscriptions {"A"}, groups with OIDs null, "A" and "B" reduce to the
			// first two.
			m_alItems = m_colorDataSource.ListColorGroups().Where(m => m.PLPaletteOID == null || _plSubscriptions.Contains(m.PLPaletteOID)).ToList();
		}


		public override string GetLibraryType()
		{
			return ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("TargetLibrary.Name");
		}


		/// <summary>
		/// Clears deletable target colours of each of six patch types first, then deletes the group
		/// only if the data source allows it. A refused group delete still leaves those colours
		/// removed, and m_bLastRemoveComplete is set on every call to report which branch ran.
		/// </summary>
		public override void RemoveLibraryItem(string name)
		{
			RemoveTargetTypes(name, EPatchType.General);
			RemoveTargetTypes(name, EPatchType.Overprint);
			RemoveTargetTypes(name, EPatchType.Solid);
			RemoveTargetTypes(name, EPatchType.Highlight);
			RemoveTargetTypes(name, EPatchType.VLVU);
			RemoveTargetTypes(name, EPatchType.Fogging);

			if (m_colorDataSource.CanDeleteColorGroup(name))
			{
				m_colorDataSource.DeleteColorGroup(name);
				m_bLastRemoveComplete = true;
			}
			else
			{
				m_bLastRemoveComplete = false;
			}
		}

		public virtual bool IsLastRemoveComplete()
		{
			return m_bLastRemoveComplete;
		}

		/// <summary>
		/// Leaves every field unset, so m_colorDataSource and m_alItems stay null on instances
		/// built this way.
		/// </summary>
		protected TargetLibraryModel()
		{

		}


		/// <summary>
		/// Asks the data source for the colour names of one patch type in the group and deletes
		/// each one it permits; refused colours are skipped without error.
		/// </summary>
		private void RemoveTargetTypes(string strGroupName, ColorBar.EPatchType patchType)
		{
			ArrayList targetColors = m_colorDataSource.ListTargetColorNames(strGroupName, patchType);
			for (int i = 0; i < targetColors.Count; i++)
			{
				var colorName = (string)targetColors[i];
				if (m_colorDataSource.CanDeleteColor(strGroupName, colorName))
					m_colorDataSource.DeleteColor(strGroupName, colorName);
			}
		}


		/// <summary>
		/// Always true, whatever the name; the real outcome shows up only afterwards through
		/// IsLastRemoveComplete.
		/// </summary>
		public override bool CanRemoveLibraryItem(string strName)
		{
			return true;
		}

		#endregion

		/// <summary>
		/// Indexes the cached list, so an index outside it makes List&lt;T&gt; throw
		/// ArgumentOutOfRangeException; after a rename or add, the cache must be reloaded for the
		/// name to match the source.
		/// </summary>
		public virtual string GetSelectedLibraryName()
		{
			return m_alItems[ItemListIndex].Name;
		}

		/// <summary>
		/// Writes every target in the library without filtering by type, in the order the data
		/// source lists the names.
		/// </summary>
		public virtual void WriteLibrary(string libraryName, string fileName)
		{
			var libraryTargets = GetLibraryTargetsToWrite(libraryName, false);
			_targetsSerializer.Serialize(libraryTargets, fileName);
		}

		/// <summary>
		/// Only supported target types are converted; the measurement condition chooses which
		/// ColorData entry of each colour becomes its sample.
		/// </summary>
		public virtual void WriteCxfLibrary(string libraryName, string fileName, DeviceMeasurementCondition measCond)
		{
			var libraryTargets = GetLibraryTargetsToWrite(libraryName, true);
			CxfPalette cxfPalette = GetLibraryAsCxfPalette(libraryName, libraryTargets, measCond);
			m_cxfPaletteBuilder.Write(cxfPalette, fileName);
		}

		/// <summary>
		/// Turns one ColorData entry of every target into one sample: the entry measured under the
		/// chosen condition, else the first. Reflectances win over Lab when both are present.
		/// </summary>
		private CxfPalette GetLibraryAsCxfPalette(string libraryName, Target[] libraryTargets, DeviceMeasurementCondition measCond)
		{
			var samples = new List<CxfSample>();
			for (int t = 0; t < libraryTargets.Length; t++)
			{
				TargetColor targetColor = libraryTargets[t].TargetColor;
				// A colour with an empty ColorDataList skips this loop, so ColorDataList[0] is
				// never read and that target adds no sample.
				foreach (ColorData colorData in targetColor.ColorDataList)
				{
					// Works out the chosen entry, the one for measCond or else the first, and
					// skips every other entry, so each colour with data adds exactly one sample.
					if (colorData != (targetColor.ColorDataFor(measCond) ?? targetColor.ColorDataList[0]))
					{
						continue;
					}
					if (colorData.IsReflsAvailable())
					{
						samples.Add(new CxfSample(targetColor.ColorName, colorData.GetRefls(),
						                          colorData.GetCalibrationSpaceType(), colorData.GetIllumObs(), colorData.ColorimetricMeasurementCondition));
					}
					else if (colorData.IsLabAvailable())
					{
						CIELABCOORD lab = colorData.GetLab();
						samples.Add(new CxfSample(targetColor.ColorName, lab.L, lab.a, lab.b, colorData.GetCalibrationSpaceType(), colorData.GetIllumObs(), colorData.ColorimetricMeasurementCondition));
					}
					else
					{
						// Raised for an entry with neither reflectances nor Lab; no palette is
						// returned or written once this happens.
						throw new ApplicationException("Template colors have to have either reflectances or Lab values specified.");
					}
				}
			}

			return new CxfPalette(libraryName, samples.ToArray());
		}

		/// <summary>
		/// Loads each listed target by name. When checkSupportedTypes is false the ||
		/// short-circuits, so IsTargetTypeSupported is never called; when true, unsupported targets
		/// are left out and the others keep their listed order.
		/// </summary>
		private Target[] GetLibraryTargetsToWrite(string libraryName, bool checkSupportedTypes)
		{
			ArrayList targetNames = _targetDataSource.ListTargetNames(libraryName);
			var libraryTargets = new List<Target>();
			foreach (string targetName in targetNames)
			{
				var target = _targetDataSource.LoadTarget(targetName, libraryName);
				if (!checkSupportedTypes || _targetImportLogic.IsTargetTypeSupported(target))
					libraryTargets.Add(target);
			}
			return libraryTargets.ToArray();
		}

		public virtual void StoreTarget(Target target)
		{
			_targetDataSource.StoreTarget(target);
		}

		/// <summary>
		/// Loads the selected library's target names on every read and is true only if at least one
		/// exists; it throws like GetSelectedLibraryName when nothing valid is selected.
		/// </summary>
		public virtual bool CanExportSelectedItem
		{
			get
			{
				var libraryName = GetSelectedLibraryName();
				return _targetDataSource.ListTargetNames(libraryName).Count > 0;
			}
		}

		public override bool IsPantoneLive()
		{
			// Guards instances built by the protected constructor, which have no data source.
			if (m_colorDataSource == null)
				return false;

			var libraryName = GetSelectedLibraryName();
			var colorGroup = m_colorDataSource.LoadTemplateColorGroup(libraryName);
			// A group that fails to load, giving null, counts as not PantoneLIVE, and so does a
			// loaded group whose palette OID is null.
			return colorGroup?.PLPaletteOID != null;
		}

		public virtual bool IsInvalidColorName(string name)
		{
			// Inverts the namer's check, so true means the name is rejected.
			return !TargetColorNamer.IsValidColorName(name);
		}
	}
}
