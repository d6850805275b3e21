/*
 * Turns a CxF colour file into a flat list of targets and passes the chosen ones to a shared
 * validator for storage. ImportTargets gets groups from GetCxfTargetGroups. That method uses the
 * exact-CxF3 builder when the file's creator matches a fixed value. Otherwise it tries the CxF3,
 * CxF2 and CxF1 readers in that order and keeps the first non-empty result. Each palette or sample
 * set becomes a TargetGroup through CreateTargetGroup, which merges runs of samples that share a
 * name into one solid target. The constructor's illuminant/observer value fills in for samples
 * that report it as unknown, and its density status goes on every measurement.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using ATSIICore;
using ATSIICore.Targets;
using AlraLio.ColorEnumerations;
using AlraLio.ColorEnumerations.ColorStructs;
using AlraLio.Utility.Cxf;
using AlraLio.Utility.CxF2;
using TargetLibrary.Import;

namespace TargetLibrary.Data
{
    public class CxfLibraryImportLogic : ILibraryImportLogic
    {
        private readonly DefaultTargetGenerator _defaultTargetGenerator;
        private readonly CxfParser _cxf1Parser;
        private readonly ICxfPaletteBuilder _cxf2PaletteBuilder;
        private readonly ICxfPaletteBuilder _cxf3PaletteBuilder;
        private readonly IMifAndCxfTargetValidator _mifAndCxfTargetValidator;
        /// <summary>
        /// Fallback used by GetIllumObsFromSample only when a sample reports eUnknown.
        /// </summary>
        private readonly EIllumObs _eIllumObs;
        /// <summary>
        /// Applied to every ColorData built in CreateTargetGroup, whatever the sample holds.
        /// </summary>
        private readonly EDensityStatus _eDensityStatus;
        public const string CxfExtension = ".cxf";
        private readonly ICxf3ExactManagerImport _cxf3ExactBuilder;

        public CxfLibraryImportLogic(DefaultTargetGenerator defaultTargetGenerator, CxfParser cxf1Parser, ICxfPaletteBuilder cxf2PaletteBuilder, ICxfPaletteBuilder cxf3PaletteBuilder,
                                     IMifAndCxfTargetValidator mifAndCxfTargetValidator, EIllumObs eIllumObs, EDensityStatus eDensityStatus,
                                     ICxf3ExactManagerImport cxf3ExactBuilder)
        {
            _defaultTargetGenerator = defaultTargetGenerator;
            _cxf1Parser = cxf1Parser;
            _cxf2PaletteBuilder = cxf2PaletteBuilder;
            _cxf3PaletteBuilder = cxf3PaletteBuilder;
            _mifAndCxfTargetValidator = mifAndCxfTargetValidator;
            _eIllumObs = eIllumObs;
            _eDensityStatus = eDensityStatus;
            _cxf3ExactBuilder = cxf3ExactBuilder;
        }

        public string SupportedExtension
        {
            get { return CxfExtension; }
        }

        public string PromptMessage
        {
            get { return ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("Importing a CxF file may take a few seconds.  Would you like to continue?"); }
        }

        public string PromptTitle
        {
            get { return ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("Import CxF File"); }
        }

        public string ProgressMessage
        {
            get { return ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("Importing CxF File ..."); }
        }

        /// <summary>
        /// The out name starts as the file name without extension and is replaced by the first
        /// group's name when any group exists. Targets of all groups are concatenated in group
        /// order. For Inks.cxf holding palettes P1 and P2, libraryName ends as P1. With no groups,
        /// the list is empty and the name stays Inks.
        /// </summary>
        public virtual List<Target> ImportTargets(string fileName, out string libraryName, bool isG7Target = false)
        {
            libraryName = GetDefaultLibraryName(fileName);

            var targetGroups = GetCxfTargetGroups(fileName, libraryName);

            var targetList = new List<Target>();

            for (int i = 0; i < targetGroups.Length; i++)
            {
                if (i == 0)
                {
                    libraryName = targetGroups[i].GroupName;
                }
                targetList.AddRange(targetGroups[i].Targets);
            }

            return targetList;
        }

        private string GetDefaultLibraryName(string fileName)
        {
            return System.IO.Path.GetFileNameWithoutExtension(fileName);
        }

        /// <summary>
        /// Readers are tried from newest format to oldest, and a reader returning no groups lets
        /// the next one try. Once the exact check succeeds, no other reader is consulted, even if
        /// the exact builder returns no targets.
        /// </summary>
        private TargetGroup[] GetCxfTargetGroups(string fileName, string targetLibrary)
        {
            if (IsExactCxf3(fileName))
            {
                return GetCxf3ExactTargets(fileName, targetLibrary);
            }
            var cxf3Groups = GetCxf3Targets(fileName, targetLibrary);
            if (cxf3Groups.Length != 0)
            {
                return cxf3Groups;
            }

            var cxf2Groups = GetCxf2Targets(fileName, targetLibrary);
            if (cxf2Groups.Length != 0)
            {
                return cxf2Groups;
            }

            var cxf1Groups = GetCxf1Targets(fileName, targetLibrary);
            if (cxf1Groups.Length != 0)
            {
                return cxf1Groups;
            }

            return new TargetGroup[0];
        }

        /// <summary>
        /// Loads the whole file as XML and compares the Creator text inside FileInformation with
        /// one fixed value. Unparsable XML or a missing element (Element then returns null and the
        /// chained call throws) counts as not exact, so the file falls through to the other
        /// readers.
        /// </summary>
        private bool IsExactCxf3(string fileName)
        {
            try
            {
                XNamespace cxfNamespace = "http://colorexchangeformat.com/CxF3-core";
                // DTDs are skipped and no resolver is set, so loading does not fetch external
                // resources named in the file.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (var reader = XmlReader.Create(fileName, settings))
                {
                    return XDocument.Load(reader).Root.Element(cxfNamespace + "FileInformation").Element(cxfNamespace + "Creator").Value == "X-Rite eXact Manager";
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// All builder targets go into a single group named with the default library name, because
        /// this path has no palette names.
        /// </summary>
        private TargetGroup[] GetCxf3ExactTargets(string fileName, string targetLibrary)
        {
            Target[] targets = _cxf3ExactBuilder.BuildTargetLibrary(fileName);
            TargetGroup[] targetGroups = new TargetGroup[1];
            targetGroups[0] = new TargetGroup(targetLibrary, targets);
            return targetGroups;
        }

        /// <summary>
        /// The CxF1 parser keeps state: Load must come first, then NextSampleSet is called until it
        /// returns null. Each set becomes one group named with the default library name.
        /// </summary>
        private TargetGroup[] GetCxf1Targets(string fileName, string targetLibrary)
        {
            List<TargetGroup> targetGroups = new List<TargetGroup>();
            _cxf1Parser.Load(fileName);
            CxfSample[] samples = _cxf1Parser.NextSampleSet();
            while (samples != null)
            {
                targetGroups.Add(CreateTargetGroup(samples, targetLibrary));
                samples = _cxf1Parser.NextSampleSet();
            }
            return targetGroups.ToArray();
        }

        private TargetGroup[] GetCxf2Targets(string fileName, string targetLibrary)
        {
            return GetCxfTargets(fileName, _cxf2PaletteBuilder, targetLibrary);
        }

        private TargetGroup[] GetCxf3Targets(string fileName, string targetLibrary)
        {
            return GetCxfTargets(fileName, _cxf3PaletteBuilder, targetLibrary);
        }

        /// <summary>
        /// Palettes map one-to-one to groups and keep their own names, so the first palette's name
        /// becomes the library name in ImportTargets.
        /// </summary>
        private TargetGroup[] GetCxfTargets(string fileName, ICxfPaletteBuilder paletteBuilder, string targetLibrary)
        {
            CxfPalette[] cxfPalettes = paletteBuilder.Read(fileName, targetLibrary);
            TargetGroup[] targetGroups = new TargetGroup[cxfPalettes.Length];
            for (int i = 0; i < targetGroups.Length; i++)
            {
                targetGroups[i] = CreateTargetGroup(cxfPalettes[i].Samples, cxfPalettes[i].PaletteName);
            }
            return targetGroups;
        }

        /// <summary>
        /// Walks samples in order and starts a new target whenever SampleName changes, so a run of
        /// consecutive samples with one name becomes one solid target carrying all their
        /// measurements. For names A, A, B, the loop flushes A with two ColorData when B arrives,
        /// and the flush after the loop adds B with one. A name that recurs later, as in A, B, A,
        /// yields two separate targets named A.
        /// </summary>
        private TargetGroup CreateTargetGroup(CxfSample[] samples, string sampleSetName)
        {
            List<Target> targetList = new List<Target>();
            string sampleName = string.Empty;
            List<ColorData> colorDataList = new List<ColorData>();
            foreach (CxfSample sample in samples)
            {
                if (sample.SampleName != sampleName)
                {
                    // Nothing is flushed before the first name is seen, since sampleName starts
                    // empty.
                    if (!string.IsNullOrEmpty(sampleName))
                    {
                        var colorGroup = new TemplateColorGroup() { Name = sampleName };
                        targetList.Add(_defaultTargetGenerator.GenerateDefaultTargetInkForTargetColor(
                                           TargetColor.CreateSolid(sampleName, colorGroup, 0, null, colorDataList)));
                        // A new list keeps the next target's measurements apart from the one just
                        // flushed.
                        colorDataList = new List<ColorData>();
                    }
                    sampleName = sample.SampleName;
                }

                // Reflectance wins when a sample has both; Lab values are used only when
                // reflectance is absent, and a sample with neither aborts the import.
                if (sample.HasReflValues) //If the color data contains reflectance data
                {
                    colorDataList.Add(new ColorData(sample.ReflValues, GetIllumObsFromSample(sample), _eDensityStatus,
                        sample.CalSpaceType, sample.MeasurementCondition));

                }
                else if (sample.HasLabValues)
                {
                    colorDataList.Add(new ColorData(new CIELABCOORD(sample.LabL, sample.LabA, sample.LabB),
                        GetIllumObsFromSample(sample), _eDensityStatus,
                        sample.CalSpaceType, sample.MeasurementCondition));
                }
                else
                    throw new ApplicationException("Template colors have to have either reflectances or Lab values specified.");
            }

            // Flushes the last run, which the loop never reaches; an empty sample array adds no
            // target and yields an empty group.
            if (!string.IsNullOrEmpty(sampleName))
            {
                var colorGroup = new TemplateColorGroup() { Name = sampleName };
                targetList.Add(_defaultTargetGenerator.GenerateDefaultTargetInkForTargetColor(
                                   TargetColor.CreateSolid(sampleName, colorGroup, 0, null, colorDataList)));
            }

            return new TargetGroup(sampleSetName, targetList.ToArray());
        }

        private EIllumObs GetIllumObsFromSample(CxfSample sample)
        {
            // A sample reporting eUnknown takes the constructor's value; any other reported value
            // is kept as is.
            return sample.IllumObs == EIllumObs.eUnknown ? _eIllumObs : sample.IllumObs;
        }

        /// <summary>
        /// Duplicate handling and storage are delegated to the validator shared with the MIF
        /// reader.
        /// </summary>
        public void ValidateAndStoreTargets(string targetLibraryName, List<Target> targets)
        {
            _mifAndCxfTargetValidator.ValidateAndStoreMifOrCxfTargets(targetLibraryName, targets);
        }
    }
}
