/*
 * Runs the CxF import path end to end with the real parser and palette builders. One test writes a
 * library through the model and reads it back; the other two read CxF2 and CxF1 sample files from
 * the test-files folder. Every test goes through Import, which builds a CxfLibraryImportLogic and
 * checks the library name it reports. Each imported colour then goes through AssertColor, which
 * checks the colour's single data entry for name, illuminant/observer, calibration space and
 * measurement condition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ATSIICore;
using ATSIICore.ColorLibrary;
using ATSIICore.Data;
using ATSIICore.DefaultSettings;
using ATSIICore.Targets;
using ATSIICore.TargetTolerance;
using AlraLio.ColorEnumerations;
using AlraLio.ColorEnumerations.ColorStructs;
using AlraLio.Utility.Application;
using AlraLio.Utility.Cxf;
using AlraLio.Utility.CxF2;
using AlraLio.Utility.CxF3;
using NUnit.Framework;

namespace TargetLibrary.Data
{
    /// <summary>The real CxF writer and readers, as the program runs them (TestCxfLibraryImportLogic mocks them).</summary>
    [TestFixture]
    public class TestCxfReaders
    {
        /// <summary>
        /// BaseDirectory is the test output folder. TestFiles climbs two folders above it to
        /// UnitTestFiles, so the sample-file tests depend on that folder layout.
        /// </summary>
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string TestFiles = Path.Combine(Folder, "..", "..", "UnitTestFiles");

        /// <summary>
        /// Both Import and the write test build their own generator from DefaultSettings.ini beside
        /// the test binaries, so no generator state is shared between calls.
        /// </summary>
        private static DefaultTargetGenerator CreateGenerator()
        {
            var settings = new DefaultSettingsDataSource(Path.Combine(Folder, "DefaultSettings.ini"));
            return new DefaultTargetGenerator(new DefaultTargetFactory(settings, new DefaultValidPrintContrast()), new TarTolTargetCalculator(1));
        }

        private static List<Target> Import(string file, string expectedLibrary)
        {
            // The validator and the last collaborator are null here, unlike in Program. D50_2 is
            // the illuminant/observer that TestCxf1File sees applied to a colour that names none.
            var logic = new CxfLibraryImportLogic(CreateGenerator(), new CxfParser(), new Cxf2PaletteBuilder(), new Cxf3PaletteBuilder(),
                                                  null, EIllumObs.D50_2, EDensityStatus.E, null);
            string library;
            List<Target> targets = logic.ImportTargets(file, out library);
            Assert.AreEqual(expectedLibrary, library);
            return targets;
        }

        private static ColorData AssertColor(Target target, string name, EIllumObs illumObs, ECalSpaceType calSpace, DeviceMeasurementCondition mc)
        {
            Assert.AreEqual(name, target.TargetColor.ColorName);
            // Single() fails the test if the imported colour carries zero entries or more than one
            // ColorData entry.
            ColorData data = target.TargetColor.ColorDataList.Single();
            Assert.AreEqual(illumObs, data.GetIllumObs());
            Assert.AreEqual(calSpace, data.GetCalibrationSpaceType());
            Assert.AreEqual(mc, data.ColorimetricMeasurementCondition);
            return data;
        }

        private static void AssertLab(ColorData data)
        {
            // The three Lab components are compared as one array, so a failure shows all of them.
            // The equality is exact, so the readers must return 52.5, -60 and 21.25 without
            // rounding.
            Assert.AreEqual(new[] { 52.5, -60, 21.25 }, new[] { data.GetLab().L, data.GetLab().a, data.GetLab().b });
        }

        [Test]
        public void TestCxf3WriteThenRead()
        {
            var store = new ColorDataStore();
            var generator = CreateGenerator();
            // These are 31 distinct values, from 10.0 up to 10 + 30 × 1.7 = 61.0, so a reordered
            // or truncated round trip shows up in the comparison.
            double[] refls = Enumerable.Range(0, 31).Select(i => 10.0 + i * 1.7).ToArray();
            // Both colours go into the group "Spot Colours", which is the library name that is
            // written and then expected back from Import.
            void Store(string name, ColorData data)
            {
                var group = new TemplateColorGroup { Name = "Spot Colours" };
                store.StoreTarget(generator.GenerateDefaultTargetInkForTargetColor(TargetColor.CreateSolid(name, group, 0, null, new List<ColorData> { data })));
            }
            Store("Orange", new ColorData(refls, EIllumObs.D50_2, EDensityStatus.E, ECalSpaceType.XRGA, DeviceMeasurementCondition.M1));
            // Green is stored as Lab only, under D65_10 and M0, while Orange is spectral under
            // D50_2 and M1. The round trip must therefore keep the illuminant and condition of
            // each colour.
            Store("Green", new ColorData(new CIELABCOORD(52.5, -60, 21.25), EIllumObs.D65_10, EDensityStatus.E, ECalSpaceType.Lab, DeviceMeasurementCondition.M0));
            var model = new TargetLibraryModel(new ColorDataStoreFactory(store), store, EIllumObs.D50_2, EDensityStatus.E, null, null,
                                               new Cxf3PaletteBuilder(), new TargetImportLogic(), EApplicationType.InkAccess, new List<string>());
            string file = Path.Combine(Path.GetTempPath(), "TestCxfReaders.cxf");
            // BestMatch is what is asked for when writing, yet the asserts expect each colour's
            // own M1 or M0 back from the file.
            model.WriteCxfLibrary("Spot Colours", file, DeviceMeasurementCondition.BestMatch);

            List<Target> targets = Import(file, "Spot Colours");
            // The temporary file is removed before the asserts run, so a failing assert leaves
            // nothing behind in the temp folder.
            File.Delete(file);
            Assert.AreEqual(2, targets.Count);
            // Within(1e-9) allows for the small differences left by turning doubles into the XML
            // text and parsing them back.
            Assert.That(AssertColor(targets[0], "Orange", EIllumObs.D50_2, ECalSpaceType.XRGA, DeviceMeasurementCondition.M1).GetRefls(),
                        Is.EqualTo(refls).Within(1e-9));
            AssertLab(AssertColor(targets[1], "Green", EIllumObs.D65_10, ECalSpaceType.Lab, DeviceMeasurementCondition.M0));
        }

        [Test]
        public void TestCxf2File()
        {
            List<Target> targets = Import(Path.Combine(TestFiles, "TestCxf2Palette.cxf"), "Spot Colours");
            Assert.AreEqual(2, targets.Count);
            ColorData orange = AssertColor(targets[0], "Orange", EIllumObs.D50_2, ECalSpaceType.XRGA, DeviceMeasurementCondition.M1);
            // GetRefls(10) reads a single band by index; 13.0 is the value the sample file holds
            // there.
            Assert.AreEqual(13.0, orange.GetRefls(10), 1e-9);
            // Unlike the CxF3 round trip, Green read from the CxF2 file comes back with XRGA as
            // its calibration space, while its Lab still matches exactly.
            AssertLab(AssertColor(targets[1], "Green", EIllumObs.D65_10, ECalSpaceType.XRGA, DeviceMeasurementCondition.M0));
        }

        [Test]
        public void TestCxf1File()
        {
            List<Target> targets = Import(Path.Combine(TestFiles, "TestCxf1SampleSets.cxf"), "TestCxf1SampleSets");
            Assert.AreEqual(2, targets.Count);
            // Neither colour in the CxF1 file carries a measurement condition, so both come back
            // NotAssigned. The expected library name equals the file name without its extension.
            ColorData orange = AssertColor(targets[0], "Orange", EIllumObs.D50_2, ECalSpaceType.Lab, DeviceMeasurementCondition.NotAssigned);
            Assert.AreEqual(86.4, orange.GetRefls(30), 1e-9);
            // Green names no illuminant, so the import's default applies.
            AssertLab(AssertColor(targets[1], "Green", EIllumObs.D50_2, ECalSpaceType.UNKNOWN, DeviceMeasurementCondition.NotAssigned));
        }
    }
}
