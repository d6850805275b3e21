/*
 * Tests the static helpers of Cxf3ExactUtils against a CxF file that SetUp loads through the CxF
 * class, plus the string-to-enum mappings for measurement condition and density status. SetUp
 * throws with the returned error code when loading fails, so every test depends on that file. The
 * last test checks that ATSIIUtility.GetIllumObs rejects an illuminant it does not support.
 */
using ATSIICore;
using com.colorexchangeformat.v3;
using NUnit.Framework;
using TargetLibrary.Import;
using AlraLio.ColorEnumerations;

namespace TargetLibrary.Import
{
    [TestFixture]
    public class TestCxf3ExactUtils
    {
        /// <summary>
        /// Fresh document loaded before each test, so no test sees another's changes.
        /// </summary>
        private CxF _cxf;

        [SetUp]
        public void SetUp()
        {
            _cxf = new CxF();
            var errorcode = _cxf.loadFile(
                "..\\..\\UnitTestFiles\\PSO_P3_B_40-80_v2.cxf");
            // Any code other than ELMX_NO_ERROR ends SetUp with an ApplicationException carrying
            // that code, which fails every test in the fixture.
            if (errorcode != elmx_error.ELMX_NO_ERROR)
            {
                throw new System.ApplicationException("Failed to load cxf: " + errorcode.ToString());
            }
        }

        [Test]
        public void TestFileInformationTagValueForName()
        {
            FileInformation fi = _cxf.FileInformation;
            // Tag values are returned as the raw strings from the file information, here M0 and E.
            Assert.AreEqual("M0", Cxf3ExactUtils.FileInformationTagValueForName(
                fi, "ColorMeasCond"));
            Assert.AreEqual("E", Cxf3ExactUtils.FileInformationTagValueForName(
                fi, "DensityStatus"));

        }

        [Test]
        public void TestMeasurementConditionFromString()
        {
            Assert.AreEqual(
                DeviceMeasurementCondition.M0,
                Cxf3ExactUtils.MeasurementConditionFromString("M0"));
            Assert.AreEqual(
                DeviceMeasurementCondition.M1,
                Cxf3ExactUtils.MeasurementConditionFromString("M1"));
            Assert.AreEqual(
                DeviceMeasurementCondition.M3,
                Cxf3ExactUtils.MeasurementConditionFromString("M3"));
        }

        [Test]
        public void TestGetDensityStatus()
        {
            Assert.AreEqual(
                EDensityStatus.E,
                Cxf3ExactUtils.GetDensityStatus("E"));
            Assert.AreEqual(
                EDensityStatus.T,
                Cxf3ExactUtils.GetDensityStatus("T"));
        }

        [Test]
        public void TestReflSpecFromColorValues()
        {
            // Colour values of the first object in the resource collection feed both this test and
            // the next one.
            ReflectanceSpectrum refl = Cxf3ExactUtils.ReflSpecFromColorValues(
                _cxf.Resources.ObjectCollection.get_Object(0).ColorValues);
            Assert.AreEqual("Reflectance", refl.Name);
            Assert.AreEqual("CSM0D502", refl.ColorSpecification);
        }

        [Test]
        public void TestReflsFromReflectanceSpectrum()
        {
            double[] reflArray = Cxf3ExactUtils.ReflsFromReflectanceSpectrum(
                Cxf3ExactUtils.ReflSpecFromColorValues(_cxf.Resources.ObjectCollection.get_Object(0).ColorValues));
            // Spot checks at indexes 0, 10 and 30 of the reflectance array, each within 0.001.
            Assert.AreEqual(49.416, reflArray[0], 0.001);
            Assert.AreEqual(72.086, reflArray[10], 0.001);
            Assert.AreEqual(60.996, reflArray[30], 0.001);
        }

        [Test]
        public void TestColorSpecIDFromReflsObject()
        {
            string colorSpecID = Cxf3ExactUtils.GetColorSpecID(
                _cxf.Resources.ObjectCollection.get_Object(0));
            Assert.AreEqual("CSM0D502", colorSpecID);
        }
        
        [Test]
        public void TestInvalidIllumObsString()
        {
            // Only ApplicationException is caught and its message must match exactly; if no
            // exception is thrown, Assert.Fail ends the test as failed.
            try
            {
                ATSIIUtility.GetIllumObs("D55", "2");
                Assert.Fail("Should have thrown for unsupported IllumObs");
            }
            catch (System.ApplicationException e)
            {
                Assert.AreEqual("Unknown illuminant or observer.", e.Message);
            }
        }
    }
}
