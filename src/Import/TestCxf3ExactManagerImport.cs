/*
 * Runs Cxf3ExactManagerImport.BuildTargetLibrary on sample CxF files and checks the Target array
 * it returns: the target subclass at each index, names, measurement conditions, reflectance, Lab,
 * density response and tolerance targets. The importer sits on a DefaultTargetGenerator whose
 * factory reads defaults from a Rhino Mocks IDefaultSettingsDataSource. SetUp records the mock's
 * expectations, so each test must call ReplayAll before importing or the mock is still in record
 * mode. One test rebuilds the whole graph for M0 data through SetUpM0. The overprint and gray
 * balance tests also check that combined targets reference the very TargetColor objects of the ink
 * targets earlier in the array.
 */
using System.Collections.Generic;
using System.Linq;
using ATSIICore;
using ATSIICore.DefaultSettings;
using ATSIICore.TargetTolerance;
using ATSIICore.Targets;
using ColorBar;
using NUnit.Framework;
using Rhino.Mocks;
using TargetLibrary.Import;
using AlraLio.ColorEnumerations;

namespace TargetLibrary.Import
{
    [TestFixture]
    public class TestCxf3ExactManagerImport
    {
        /// <summary>
        /// Importer under test, built by SetUp before every test and built again by SetUpM0 when
        /// that is called.
        /// </summary>
        private Cxf3ExactManagerImport _import;
        /// <summary>
        /// Owns the mock; ReplayAll switches it from recording expectations to answering calls, and
        /// BackToRecordAll switches it back.
        /// </summary>
        private MockRepository _mocks;
        /// <summary>
        /// Created with CreateMock, which in Rhino Mocks makes a strict mock, so any call the
        /// import makes that was not recorded throws.
        /// </summary>
        private IDefaultSettingsDataSource _defaultDS;
        /// <summary>
        /// Same generator instance is handed to the importer, so defaults the import needs come
        /// through the mocked data source.
        /// </summary>
        private DefaultTargetGenerator _defaultTargetGenerator;

        [SetUp]
        public void SetUp()
        {
            _mocks = new MockRepository();
            _defaultDS = _mocks.CreateMock<IDefaultSettingsDataSource>();
            _defaultTargetGenerator = new DefaultTargetGenerator(new DefaultTargetFactory(_defaultDS, 
                new DefaultValidPrintContrast()),
                new TarTolTargetCalculator(1));
            _import = new Cxf3ExactManagerImport(_defaultTargetGenerator, new Cxf3ExactGrayBalanceImport());
            // Records the default tolerance and tint expectations first, then the DeltaE setting;
            // Repeat.Times(15) caps how often the import may read that setting before the strict
            // mock rejects the call.
            ExpectDefaultTargets();
            //Used when Reading Default Tolerances based on PrintMode
            Expect.Call(_defaultDS.DefaultDeltaECalculation)
                .Return(EDeltaECalculation.Base)
                .Repeat.Times(15);

        }
        /// <summary>
        /// Has no SetUp attribute and is only called from inside a test; it replaces the
        /// repository, mock, generator and importer, so expectations recorded by SetUp are left
        /// behind with the old repository.
        /// </summary>
        public void SetUpM0()
        {
            _mocks = new MockRepository();
            _defaultDS = _mocks.CreateMock<IDefaultSettingsDataSource>();
            _defaultTargetGenerator = new DefaultTargetGenerator(new DefaultTargetFactory(_defaultDS, 
                new DefaultValidPrintContrast()),
                new TarTolTargetCalculator(1));
            _import = new Cxf3ExactManagerImport(_defaultTargetGenerator, new Cxf3ExactGrayBalanceImport());
            ExpectDefaultTargetsM0();
            //Used when Reading Default Tolerances based on PrintMode
            Expect.Call(_defaultDS.DefaultDeltaECalculation)
                .Return(EDeltaECalculation.Base)
                .Repeat.Times(15);

        }
        /// <summary>
        /// Expectations for the M1 files: any default tolerance lookup returns one M1 TarTolData,
        /// and any tint lookup returns five percentages.
        /// </summary>
        private void ExpectDefaultTargets()
        {
            List<DeviceMeasurementCondition> condition = new List<DeviceMeasurementCondition> {DeviceMeasurementCondition.M1};
            List<TarTolData> tarTolDataList = new List<TarTolData> { new TarTolData(5.0, 10.0, 100.0, DeviceMeasurementCondition.M1) };
            Expect.Call(_defaultDS.LoadDefaultTargetToleranceList(
                EAttributeType.Density, EPatchType.Paper, condition))
                .Return(tarTolDataList).Repeat.AtLeastOnce();
            // IgnoreArguments makes the attribute, patch type and condition list above
            // placeholders, so every tolerance lookup gets the same one-element list whatever it
            // asks for.
            LastCall.IgnoreArguments();
            // AtLeastOnce means the import must ask for tint percents at least once, and may ask
            // any number of times.
            Expect.Call(_defaultDS.LoadDefaultTintPercents())
                .Return(new[] { 25, 40, 50, 75, 80 })
                .Repeat.AtLeastOnce();
            LastCall.IgnoreArguments();
        }
        /// <summary>
        /// Same recording as ExpectDefaultTargets, with M0 in both the condition list and the
        /// returned TarTolData, for files measured under M0.
        /// </summary>
        private void ExpectDefaultTargetsM0()
        {
            List<DeviceMeasurementCondition> condition = new List<DeviceMeasurementCondition> { DeviceMeasurementCondition.M0 };
            List<TarTolData> tarTolDataList = new List<TarTolData> { new TarTolData(5.0, 10.0, 100.0, DeviceMeasurementCondition.M0) };
            Expect.Call(_defaultDS.LoadDefaultTargetToleranceList(
                EAttributeType.Density, EPatchType.Paper, condition))
                .Return(tarTolDataList).Repeat.AtLeastOnce();
            LastCall.IgnoreArguments();
            Expect.Call(_defaultDS.LoadDefaultTintPercents())
                .Return(new[] { 25, 40, 50, 75, 80 })
                .Repeat.AtLeastOnce();
            LastCall.IgnoreArguments();
        }
        [Test]
        public void TestBuildTargetLibrary_SolidInks()
        {
            // Switches the mock built in SetUp to replay, so calls from the import are answered
            // from the recorded expectations.
            _mocks.ReplayAll();
            // Index 3 of this file's targets is expected to be the magenta solid; the gray balance
            // test uses the same file and treats indexes 2 to 4 as its three components.
            Target target = _import.BuildTargetLibrary(
                "..\\..\\UnitTestFiles\\G7-P1-wb-M1-13-T-v4.cxf")[3];
            Assert.IsInstanceOfType(typeof(TargetInk), target);

            TargetColor targetColor = target.TargetColor;
            Assert.AreEqual(DeviceMeasurementCondition.M1, 
                targetColor.ColorimetricMeasurementCondition);
            Assert.AreEqual(DeviceMeasurementCondition.M1, 
                targetColor.DensitometricMeasurementCondition);
            Assert.AreEqual(EIllumObs.D50_2Deg, targetColor.ColorDataList[0].GetIllumObs());
            Assert.AreEqual("M-P1-wb-M1-13-v4", targetColor.ColorName);
            Assert.AreEqual("G7-P1-wb-M1-13-T-v4", targetColor.ColorGroupName);
            Assert.AreEqual(EPatchType.Solid, targetColor.ColorType);

            // First reflectance value of the first colour data, compared within 0.001.
            Assert.AreEqual(18.318, 
                targetColor.ColorDataList.First().GetRefls(0), 0.001);
            // In the same file the paper target reads as StatusAStyle, so density response is set
            // per target and not once per file.
            Assert.AreEqual(EDensityResponse.StatusTStyle, target.TargetColor.DensityResponse);
            //Target returns zero when this value has not been set
            Assert.AreEqual(ECalSpaceType.Lab, target.TargetColor.GetCalibrationSpaceType());
        }


        [Test]
        public void TestBuildTargetLibrary_TestHasDensityHasReflsHasLab()
        {
            // The mock from SetUp is put into replay and then back to record, after which SetUpM0
            // replaces the repository, and the final ReplayAll replays only the new M0 one; the
            // import never talks to the SetUp mock.
            _mocks.ReplayAll();//This test is still functional mode
            _mocks.BackToRecordAll();//Change to M0 mode
            SetUpM0();//This test is still m0 mode
            _mocks.ReplayAll();//Now play all again
            // In this file index 0 is the paper and index 1 is the black solid.
            Target[] targets = _import.BuildTargetLibrary(
                "..\\..\\UnitTestFiles\\DensityTest.cxf");
            Target target = targets[0];
            Assert.IsInstanceOfType(typeof(TargetPaper), target);

            TargetColor targetColor = target.TargetColor;
            Assert.AreEqual(DeviceMeasurementCondition.M0,
                targetColor.ColorimetricMeasurementCondition);
            Assert.AreEqual(DeviceMeasurementCondition.M0,
                targetColor.DensitometricMeasurementCondition);
            Assert.AreEqual(EIllumObs.D50_2Deg, targetColor.ColorDataList[0].GetIllumObs());
            Assert.AreEqual("P-1-bb-Reference", targetColor.ColorName);
            Assert.AreEqual("DensityTest", targetColor.ColorGroupName);
            Assert.AreEqual(EPatchType.Paper, targetColor.ColorType);

            Assert.AreEqual(36.48,
                            targetColor.ColorDataList.First().GetRefls(0), 0.01);
            Assert.AreEqual(EDensityResponse.StatusAStyle, target.TargetColor.DensityResponse);
            //Target returns zero when this value has not been set
            Assert.AreEqual(ECalSpaceType.Lab, target.TargetColor.GetCalibrationSpaceType());

            // Lab read from the M0 colour data and the L*, a* and b* tolerance targets below carry
            // the same values, so the imported Lab becomes the tolerance target.
            Assert.AreEqual(93.0, targetColor.ColorDataFor(DeviceMeasurementCondition.M0).GetLab().L, 0.01);
            Assert.AreEqual(0.0, targetColor.ColorDataFor(DeviceMeasurementCondition.M0).GetLab().a, 0.01);
            Assert.AreEqual(-2.99, targetColor.ColorDataFor(DeviceMeasurementCondition.M0).GetLab().b, 0.01);
            Assert.AreEqual(93.0, target.GetTarTolData(target.TargetColor, EAttributeType.Lstar, DeviceMeasurementCondition.M0).Target);
            Assert.AreEqual(0.0, target.GetTarTolData(target.TargetColor, EAttributeType.A, DeviceMeasurementCondition.M0).Target);
            Assert.AreEqual(-2.99, target.GetTarTolData(target.TargetColor, EAttributeType.B, DeviceMeasurementCondition.M0).Target);

            // Second target gets the same checks as the paper, with the black solid's values.
            Target target2 = targets[1];
            Assert.IsInstanceOfType(typeof(TargetInk), target2);

            TargetColor targetColor2 = target2.TargetColor;
            Assert.AreEqual(DeviceMeasurementCondition.M0,
                targetColor2.ColorimetricMeasurementCondition);
            Assert.AreEqual(DeviceMeasurementCondition.M0,
                targetColor2.DensitometricMeasurementCondition);
            Assert.AreEqual(EIllumObs.D50_2Deg, targetColor2.ColorDataList[0].GetIllumObs());
            Assert.AreEqual("K-1-bb-Reference", targetColor2.ColorName);
            Assert.AreEqual("DensityTest", targetColor2.ColorGroupName);
            Assert.AreEqual(EPatchType.Solid, targetColor2.ColorType);

            Assert.AreEqual(1.42,
                            targetColor2.ColorDataList.First().GetRefls(0), 0.01);
            Assert.AreEqual(EDensityResponse.StatusAStyle, target2.TargetColor.DensityResponse);
            //Target returns zero when this value has not been set
            Assert.AreEqual(ECalSpaceType.Lab, target2.TargetColor.GetCalibrationSpaceType());

            Assert.AreEqual(16.0, targetColor2.ColorDataFor(DeviceMeasurementCondition.M0).GetLab().L, 0.01);
            Assert.AreEqual(0.0, targetColor2.ColorDataFor(DeviceMeasurementCondition.M0).GetLab().a, 0.01);
            Assert.AreEqual(0.0, targetColor2.ColorDataFor(DeviceMeasurementCondition.M0).GetLab().b, 0.01);
            Assert.AreEqual(16.0, target2.GetTarTolData(target2.TargetColor, EAttributeType.Lstar, DeviceMeasurementCondition.M0).Target);
            Assert.AreEqual(0.0, target2.GetTarTolData(target2.TargetColor, EAttributeType.A, DeviceMeasurementCondition.M0).Target);
            Assert.AreEqual(0.0, target2.GetTarTolData(target2.TargetColor, EAttributeType.B, DeviceMeasurementCondition.M0).Target);

            // Density tolerance target of 1.5 for the black solid, read under the same M0
            // condition as the Lab values.
            Assert.AreEqual(1.5, target2.GetTarTolData(target2.TargetColor, EAttributeType.Density, DeviceMeasurementCondition.M0).Target);
            Assert.AreEqual(EDensityStatus.E, targetColor2.ColorDataFor(DeviceMeasurementCondition.M0).GetDensityStatus());
        }

        [Test]
        public void TestBuildTargetLibrary_SolidInks_LabOnly()
        {
            // Import goes through the SetUp mock with its M1 defaults.
            _mocks.ReplayAll();
            // Index 2 of this file is expected to be the cyan solid.
            Target target = _import.BuildTargetLibrary(
                "..\\..\\UnitTestFiles\\PSOPC1_B_A255075.cxf")[2];
            Assert.IsInstanceOfType(typeof(TargetInk), target);

            TargetColor targetColor = target.TargetColor;
            Assert.AreEqual(DeviceMeasurementCondition.M1,
                targetColor.DensitometricMeasurementCondition);
            Assert.AreEqual(EIllumObs.D50_2Deg, targetColor.ColorDataList[0].GetIllumObs());
            Assert.AreEqual("C-CD1-bb-Reference", targetColor.ColorName);
            Assert.AreEqual("PSOPC1_B_A255075", targetColor.ColorGroupName);
            Assert.AreEqual(EPatchType.Solid, targetColor.ColorType);

            // First colour data carries Lab 55, -35, -51; these checks use GetLab rather than
            // reflectance values.
            Assert.AreEqual(55, targetColor.ColorDataList.First().GetLab().L, 0.001);
            Assert.AreEqual(-35, targetColor.ColorDataList.First().GetLab().a, 0.001);
            Assert.AreEqual(-51, targetColor.ColorDataList.First().GetLab().b, 0.001);
            Assert.AreEqual(EDensityResponse.StatusTStyle,
                target.TargetColor.DensityResponse);
            //Target returns zero when this value has not been set
            Assert.AreEqual(ECalSpaceType.Lab, target.TargetColor.GetCalibrationSpaceType());
            // Density status of the first colour data is expected to be E.
            Assert.AreEqual(EDensityStatus.E, 
                target.TargetColor.ColorDataList[0].GetDensityStatus());
        }

        [Test]
        public void TestBuildTargetLibrary_Paper()
        {
            _mocks.ReplayAll();
            // Index 0 of the G7 file is the paper target.
            Target target = _import.BuildTargetLibrary(
                "..\\..\\UnitTestFiles\\G7-P1-wb-M1-13-T-v4.cxf")[0];

            TargetColor targetColor = target.TargetColor;
            Assert.AreEqual("Paper-P1-wb-M1-13-v4", targetColor.ColorName);
            Assert.AreEqual("G7-P1-wb-M1-13-T-v4", targetColor.ColorGroupName);
            Assert.AreEqual(EPatchType.Paper, targetColor.ColorType);

            Assert.AreEqual(70.222,
                            targetColor.ColorDataList.First().GetRefls(0), 0.001);
            // Paper from this file reads as StatusAStyle, while the magenta solid from the same
            // file reads as StatusTStyle.
            Assert.AreEqual(EDensityResponse.StatusAStyle, target.TargetColor.DensityResponse);
        }

        [Test]
        public void TestBuildTargetLibrary_Overprint()
        {

            _mocks.ReplayAll();
            Target[] targets = _import.BuildTargetLibrary(
                "..\\..\\UnitTestFiles\\PSOPC1_B_A255075.cxf");
            // A wrong type at index 5 makes the as-cast give null, which the next assertion
            // rejects before any member access.
            TargetOverprint target = targets[5] as TargetOverprint;
            Assert.IsInstanceOfType(typeof(TargetOverprint), target);
            
            // Overprint name is the two component names joined by a plus sign, magenta first and
            // yellow second.
            Assert.AreEqual("M-CD1-bb-Reference+Y-CD1-bb-Reference", 
                            target.TargetColor.ColorName);
            
            Assert.AreEqual(EPatchType.Overprint, target.TargetColor.ColorType);
            // Overprint density response is SpectralDensity, unlike the solid ink from this file,
            // which reads as StatusTStyle.
            Assert.AreEqual(EDensityResponse.SpectralDensity, target.TargetColor.DensityResponse);
            Assert.AreEqual(ECalSpaceType.Lab,
                target.TargetColor.GetCalibrationSpaceType());

            // AreSame checks reference identity: the overprint must point at the TargetColor
            // objects of targets 3 and 4, not at equal copies.
            Assert.AreSame(target.TargetColor.Color1, targets[3].TargetColor);
            Assert.AreSame(target.TargetColor.Color2, targets[4].TargetColor);
        }

        [Test]
        public void TestBuildTargetLibrary_GrayBalance()
        {

            _mocks.ReplayAll();
            Target[] targets = _import.BuildTargetLibrary(
                "..\\..\\UnitTestFiles\\G7-P1-wb-M1-13-T-v4.cxf");
            // Index 5 of the G7 file is expected to be the cyan, magenta and yellow gray balance.
            TargetGrayBalance target = targets[5] as TargetGrayBalance;
            Assert.IsInstanceOfType(typeof(TargetGrayBalance), target);

            // Name joins three component names, each with a 25% suffix, in cyan, magenta, yellow
            // order.
            Assert.AreEqual("C-P1-wb-M1-13-v4_25%+M-P1-wb-M1-13-v4_25%+Y-P1-wb-M1-13-v4_25%",
                target.TargetColor.ColorName);

            Assert.AreEqual(EPatchType.GrayBalance, target.TargetColor.ColorType);
            Assert.AreEqual(EDensityResponse.StatusAStyle, target.TargetColor.DensityResponse);
            Assert.AreEqual(ECalSpaceType.Lab,
                target.TargetColor.GetCalibrationSpaceType());

            // Like the overprint, the three components are the same TargetColor instances as
            // targets 2, 3 and 4.
            Assert.AreSame(target.TargetColor.Color1, targets[2].TargetColor);
            Assert.AreSame(target.TargetColor.Color2, targets[3].TargetColor);
            Assert.AreSame(target.TargetColor.Color3, targets[4].TargetColor);
        }
    }
}
