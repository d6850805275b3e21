/*
 * Reads a MIF file record by record and builds one solid target per record, each with a single
 * measurement. The library name comes from the parser's GetCustomerComp value and also names every
 * target's colour group. Records with an unknown calibration standard are put to the user, and any
 * still unknown afterwards are skipped. Storage goes through the same validator used for CxF
 * imports.
 */
using System.Collections.Generic;
using System.IO;
using ATSIICore;
using ATSIICore.Targets;
using AlraLio.ColorEnumerations;
using AlraLio.Utility;
using AlraLio.Utility.Mif;

namespace TargetLibrary.Data
{
    public class MifLibraryImportLogic : ILibraryImportLogic
    {
        public const string MifExtension = ".mif";
        private readonly DefaultTargetGenerator _defaultTargetGenerator;
        private readonly IMifAndCxfTargetValidator _mifAndCxfTargetValidator;
        private readonly EIllumObs _eIllumObs;
        private readonly EDensityStatus _eDensityStatus;
        private readonly IPromptForUnknownCalStandard _promptForUnknownCalStandard;

        public MifLibraryImportLogic(DefaultTargetGenerator defaultTargetGenerator, IMifAndCxfTargetValidator mifAndCxfTargetValidator,
                                     EIllumObs eIllumObs, EDensityStatus eDensityStatus, IPromptForUnknownCalStandard promptForUnknownCalStandard)
        {
            _defaultTargetGenerator = defaultTargetGenerator;
            _mifAndCxfTargetValidator = mifAndCxfTargetValidator;
            _eIllumObs = eIllumObs;
            _eDensityStatus = eDensityStatus;
            _promptForUnknownCalStandard = promptForUnknownCalStandard;
        }

        public string SupportedExtension
        {
            get { return MifExtension; }
        }

        public string PromptMessage
        {
            get { return ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("Importing a Mif file may take a few seconds.  Would you like to continue?"); }
        }

        public string PromptTitle
        {
            get { return ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("Import Mif File"); }
        }

        public string ProgressMessage
        {
            get { return ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("Importing Mif File ..."); }
        }

        public List<Target> ImportTargets(string fileName, out string libraryName, bool isG7Target = false)
        {
            libraryName = "";
            // The second argument lets the reader detect encoding from a byte order mark. The
            // finally block closes the reader even when parsing throws.
            StreamReader streamReader = new StreamReader(fileName, true);
            var targets = new List<Target>();
            try
            {
                // Prepares the unknown-standard prompt before the first PromptForColor call in the
                // loop.
                _promptForUnknownCalStandard.Initialize();
                MifTextReaderParser mifParser = new MifTextReaderParser(streamReader);
                mifParser.Initialize();
                libraryName = mifParser.GetCustomerComp();
                MifRecord mifRecord = mifParser.GetNextRecord();
                while (mifRecord != null)
                {
                    if (mifRecord.CalSpaceType == CalStandardTypes.cstUnknown)
                    {
                        // The user picks a standard for this record's name; leaving it unknown
                        // skips the record. The next record must be fetched before continue, or
                        // the loop would never end.
                        mifRecord.CalSpaceType = _promptForUnknownCalStandard.PromptForColor(mifRecord.GetStandardName());
                        if ( mifRecord.CalSpaceType == CalStandardTypes.cstUnknown)
                        {
                            mifRecord = mifParser.GetNextRecord();
                            continue;
                        }
                    }
                    var colorGroup = new TemplateColorGroup() { Name = libraryName };
                    // Illuminant/observer and density status come from the constructor, not the
                    // file; only the parsed or user-chosen standard comes from the record.
                    targets.Add(_defaultTargetGenerator.GenerateDefaultTargetInkForTargetColor(
                        TargetColor.CreateSolid(mifRecord.GetStandardName(), colorGroup, 0, null,
                        new List<ColorData>() {
                            new ColorData(mifRecord.GetMeasurement(), _eIllumObs, _eDensityStatus, mifRecord.CalSpaceType)
                        }
                     )));
     

                    mifRecord = mifParser.GetNextRecord();
                }
            }
            finally
            {
                streamReader.Close();
            }
            return targets;
        }

        public void ValidateAndStoreTargets(string targetLibraryName, List<Target> targets)
        {
            _mifAndCxfTargetValidator.ValidateAndStoreMifOrCxfTargets(targetLibraryName, targets);
        }
    }
}
