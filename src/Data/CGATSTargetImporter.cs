/*
 * Builds a target library from a CGATS measurement file. ImportTargets parses the file once into
 * _parser. The private Create* helpers then each read ink solids, substrate and patch Lab values
 * from that shared parser, ask DefaultTargetGenerator for a default target, and overwrite its L*,
 * a* and b* target values with the measured ones while keeping the default action and control
 * tolerances. When the G7 flag is set, deltaE and neutral-density tolerances are replaced by
 * values taken from the G7 tolerances ini helper and DynamicG7. Targets whose patch is missing
 * from the file are left out of the returned list, and ValidateAndStoreTargets is a separate later
 * step that stamps the library name on each target and stores it. Ink lookups go through _parser,
 * so ImportTargets must run before InkNumberForName or GetInkWellFromColorName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlraLio.ColorEnumerations;
using ColorStructs = AlraLio.ColorEnumerations.ColorStructs;
using ATSIICore;
using ATSIICore.Calculations;
using ATSIICore.DefaultSettings;
using ATSIICore.Editors;
using ATSIICore.TargetTolerance;
using ATSIICore.Targets;

namespace TargetLibrary.Data
{
    /// <summary>
    /// Import logic for .txt CGATS files; an instance keeps parser, G7 flag and measurement
    /// condition in mutable fields that each import call changes or reads.
    /// </summary>
    public class CGATSTargetImporter : ILibraryImportLogic
    {
        /// <summary>
        /// Source of the default gray balance percents and default tint percents used during
        /// import.
        /// </summary>
        private readonly IDefaultSettingsDataSource _settings;
        private readonly DefaultTargetGenerator _defaultTargetGenerator;
        /// <summary>
        /// Receives every target passed to ValidateAndStoreTargets.
        /// </summary>
        private readonly ILibraryImportSupportModel _libraryImportSupportModel;

        /// <summary>
        /// Replaced by each ImportTargets call and read by every helper below; it stays null until
        /// the first import.
        /// </summary>
        private ColorCertCGATSParser _parser;
        /// <summary>
        /// Copied from the isG7Targets argument of ImportTargets; it switches on the G7 deltaE and
        /// neutral-density tolerance steps in the Create* helpers.
        /// </summary>
        private bool _isG7Targets;
        /// <summary>
        /// Measurement condition given to every ColorData and TarTolData built here. If the
        /// constructor leaves it at undefined, ImportTargets fills it from the file; after that it
        /// is no longer undefined, so later imports on the same instance keep that first value.
        /// </summary>
        private DeviceMeasurementCondition _measCondition;

        /// <summary>
        /// A measurement condition other than undefined passed here takes precedence over the one
        /// stated in any imported file.
        /// </summary>
        public CGATSTargetImporter(IDefaultSettingsDataSource settings, DefaultTargetGenerator defaultTargetGenerator,
            ILibraryImportSupportModel libraryImportSupportModel, 
            DeviceMeasurementCondition measCondition = DeviceMeasurementCondition.undefined)
        {
            _settings = settings;
            _defaultTargetGenerator = defaultTargetGenerator;
            _libraryImportSupportModel = libraryImportSupportModel;
            _measCondition = measCondition;
        }

        public string SupportedExtension => ".txt";

        /// <summary>
        /// Looked up in the target library resource bundle on every read, like the title and
        /// progress texts below.
        /// </summary>
        public string PromptMessage => ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("Is this a G7 Target Library?");

        public string PromptTitle => ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("Import Target Library");

        public string ProgressMessage => ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("Importing Target Library ...");

        public DeviceMeasurementCondition GetMeasCondition()
        {
            return _measCondition;
        }

        /// <summary>
        /// Maps a localized color name back to its 1-based ink number in the parsed file. Only
        /// exact matches of the localized Cyan, Magenta and Yellow strings are told apart; every
        /// other name, including Black, unknown or null names, falls through to the K ink. It
        /// throws when the matching letter is not among the first four ink names.
        /// </summary>
        public int GetInkWellFromColorName(string colorName)
        {
            var cyanStr     = ATSIICore.ResourceBundleATSIICore.GetResourceBundle().GetString("Cyan");
            var magentaStr  = ATSIICore.ResourceBundleATSIICore.GetResourceBundle().GetString("Magenta");
            var yellowStr   = ATSIICore.ResourceBundleATSIICore.GetResourceBundle().GetString("Yellow");
            var blackStr    = ATSIICore.ResourceBundleATSIICore.GetResourceBundle().GetString("Black");
            if (colorName == cyanStr)
                return InkNumberForName("C");
            if (colorName == magentaStr)
                return InkNumberForName("M");
            if (colorName == yellowStr)
                return InkNumberForName("Y");
            return InkNumberForName("K");
        }

        /// <summary>
        /// Returns targets in a fixed order: paper when the file has a substrate, the C, M, Y and K
        /// solids with tints, the CMY solid overprint, three gray balances, then the CM, CY and MY
        /// two-color overprints. The four solids are always added; every later target is dropped
        /// when its patch is missing. libraryName is the file name without folder or extension, so
        /// a file named Press1.txt gives Press1.
        /// </summary>
        public List<Target> ImportTargets(string filename, out string libraryName, bool isG7Targets)
        {
            _isG7Targets = isG7Targets;
            _parser = new ColorCertCGATSParser(filename);
            // Falls back to the file's own condition only when none was supplied to the
            // constructor.
            if (_measCondition == DeviceMeasurementCondition.undefined)
            {
                _measCondition = _parser.GetMeasurementCondition();
            }

            var newTargetLibraryName = System.IO.Path.GetFileNameWithoutExtension(filename);
            var targets = new List<Target>();

            // The localized names become display names of the created colors; the letters C, M, Y
            // and K are used separately to find the inks in the file.
            var paperStr    = ATSIICore.ResourceBundleATSIICore.GetResourceBundle().GetString("Paper");
            var cyanStr     = ATSIICore.ResourceBundleATSIICore.GetResourceBundle().GetString("Cyan");
            var magentaStr  = ATSIICore.ResourceBundleATSIICore.GetResourceBundle().GetString("Magenta");
            var yellowStr   = ATSIICore.ResourceBundleATSIICore.GetResourceBundle().GetString("Yellow");
            var blackStr    = ATSIICore.ResourceBundleATSIICore.GetResourceBundle().GetString("Black");

            // The paper target needs substrate data, but the G7 neutral-density steps further down
            // read substrate Lab even when this target is skipped.
            if (_parser.HasSubstrate())
            {
                targets.Add(CreatePaper(newTargetLibraryName, paperStr, EDensityResponse.None));
            }

            targets.Add(CreateSolidAndTints(newTargetLibraryName, cyanStr   , "C", EDensityResponse.Cyan));
            targets.Add(CreateSolidAndTints(newTargetLibraryName, magentaStr, "M", EDensityResponse.Magenta));
            targets.Add(CreateSolidAndTints(newTargetLibraryName, yellowStr , "Y", EDensityResponse.Yellow));
            // Black is given EDensityResponse.None, which CreateSolidAndTints later reads to
            // choose the black G7 deltaE and to add neutral-density tints.
            targets.Add(CreateSolidAndTints(newTargetLibraryName, blackStr  , "K", EDensityResponse.None));

            Target target = Create3ColorOverprint(newTargetLibraryName, cyanStr, magentaStr, yellowStr);
            if (target != null)
            {
                targets.Add(target);
            }

            // The three gray balance targets differ only in the default tint percents loaded for
            // each EGrayBalanceType; each is matched against a cyan, magenta and yellow three-unit
            // patch, including the FourColorOverprint one.
            var settings = _settings.LoadDefaultGrayBalancePercents(EGrayBalanceType.ThreeColorOverprint);
            target = CreateGrayBalance(newTargetLibraryName, cyanStr, magentaStr, yellowStr,
                settings.ITintPercentage1, settings.ITintPercentage2, settings.ITintPercentage3);
            if (target != null)
            {
                targets.Add(target);
            }

            settings = _settings.LoadDefaultGrayBalancePercents(EGrayBalanceType.TwoColorGraybalance);
            target = CreateGrayBalance(newTargetLibraryName, cyanStr, magentaStr, yellowStr,
                settings.ITintPercentage1, settings.ITintPercentage2, settings.ITintPercentage3);
            if (target != null)
            {
                targets.Add(target);
            }

            settings = _settings.LoadDefaultGrayBalancePercents(EGrayBalanceType.FourColorOverprint);
            target = CreateGrayBalance(newTargetLibraryName, cyanStr, magentaStr, yellowStr,
                settings.ITintPercentage1, settings.ITintPercentage2, settings.ITintPercentage3);
            if (target != null)
            {
                targets.Add(target);
            }

            target = Create2ColorOverprint(newTargetLibraryName, cyanStr, magentaStr, EnumOverprintType.CM);
            if (target != null)
            {
                targets.Add(target);
            }
            target = Create2ColorOverprint(newTargetLibraryName, cyanStr, yellowStr, EnumOverprintType.CY);
            if (target != null)
            {
                targets.Add(target);
            }
            target = Create2ColorOverprint(newTargetLibraryName, magentaStr, yellowStr, EnumOverprintType.MY);
            if (target != null)
            {
                targets.Add(target);
            }

            libraryName = newTargetLibraryName;
            return targets;
        }

        /// <summary>
        /// Names which two of the cyan, magenta and yellow solids form a two-color overprint.
        /// </summary>
        private enum EnumOverprintType
        {
            CM,
            CY,
            MY
        }
        /// <summary>
        /// Builds a two-color solid overprint target for the pair named by type; returns null when
        /// the file has no two-unit patch with both inks at 100 percent.
        /// </summary>
        private Target Create2ColorOverprint(string targetLibraryName, string name1Str, string name2Str, EnumOverprintType type)
        {
            // GetInkLab takes a zero-based index while InkNumberForName is 1-based, hence the
            // minus one. All three solids are read whatever the type, so a file lacking any of C,
            // M or Y makes InkNumberForName throw here.
            var cLab = _parser.GetInkLab(InkNumberForName("C")-1);
            var measCondition = GetMeasCondition();
            var c1ColorData = new ColorData(cLab, ATSIIConstants.EILLUM, ATSIIConstants.EDENSITYSTATUS, ECalSpaceType.CGATS5OnLab, measCondition);
            var mLab = _parser.GetInkLab(InkNumberForName("M") - 1);
            var c2ColorData = new ColorData(mLab, ATSIIConstants.EILLUM, ATSIIConstants.EDENSITYSTATUS, ECalSpaceType.CGATS5OnLab, measCondition);
            var yLab = _parser.GetInkLab(InkNumberForName("Y") - 1);
            var c3ColorData = new ColorData(yLab, ATSIIConstants.EILLUM, ATSIIConstants.EDENSITYSTATUS, ECalSpaceType.CGATS5OnLab, measCondition);

            var templateColorGroup = new TemplateColorGroup { Name = targetLibraryName };
            ColorData colorData = null, colorData2 = null;
            // CM gives cyan then magenta, CY cyan then yellow, and MY magenta then yellow as the
            // first and second components.
            switch (type)
            {
                case EnumOverprintType.CM:
                    colorData = c1ColorData;
                    colorData2 = c2ColorData;
                    break;
                case EnumOverprintType.CY:
                    colorData = c1ColorData;
                    colorData2 = c3ColorData;
                    break;
                case EnumOverprintType.MY:
                    colorData = c2ColorData;
                    colorData2 = c3ColorData;
                    break;
            }
            var targetColor = TargetColor.CreateOverprint(templateColorGroup, name1Str, templateColorGroup, 0, null, new List<ColorData>() { colorData }, name2Str, templateColorGroup, 0, null, new List<ColorData>() { colorData2 });
            // The default target is generated before the patch lookup, so it is built even when
            // the method then returns null.
            var target = _defaultTargetGenerator.GenerateDefaultTargetOverprintForTargetColor(targetColor);

            var labCoord = GetLabFor2ColorOverprint(type);
            // An all-zero Lab is the not-found result of the lookup; a real patch measuring
            // exactly L*=0, a*=0, b*=0 would be treated the same way.
            if (labCoord.L == 0 && labCoord.a == 0 && labCoord.b == 0)
            {
                return null;
            }

            // Each of L*, a* and b* keeps the default action and control tolerances and takes the
            // measured patch value as its new target.
            var tarTolData = target.GetOverprintLTarTol(measCondition);
            var newTarTolData = new TarTolData(tarTolData.ActionTolerance, tarTolData.ControlTolerance, labCoord.L, measCondition);
            target.SetTarTolData(targetColor, EAttributeType.Lstar, measCondition, newTarTolData);

            tarTolData = target.GetOverprintATarTol(measCondition);
            newTarTolData = new TarTolData(tarTolData.ActionTolerance, tarTolData.ControlTolerance, labCoord.a, measCondition);
            target.SetTarTolData(targetColor, EAttributeType.Astar, measCondition, newTarTolData);

            tarTolData = target.GetOverprintBTarTol(measCondition);
            newTarTolData = new TarTolData(tarTolData.ActionTolerance, tarTolData.ControlTolerance, labCoord.b, measCondition);
            target.SetTarTolData(targetColor, EAttributeType.Bstar, measCondition, newTarTolData);
            
            if (_isG7Targets)
            {
                if (target.HasOverprintTarTol(EAttributeType.deltaE, measCondition))
                {
                    ATSIIAppsHelper.GetG7TolerancesIniFile().SetUseCustomIniFile(false);
                    var de = ATSIIAppsHelper.GetG7TolerancesIniFile().GetTwoColorOverprintsDE();
                    // The deltaE target value is 0, with control tolerance de and action tolerance
                    // half of it; de = 5 gives action 2.5 and control 5. It is only set when the
                    // default target already has a deltaE entry.
                    newTarTolData = new TarTolData(de * 0.5, de, 0.0, measCondition);
                    target.SetTarTolData(targetColor, EAttributeType.deltaE, measCondition, newTarTolData);
                }
            }
            
            return target;
        }

        /// <summary>
        /// Builds the cyan, magenta and yellow solid overprint target from the three-unit patch
        /// with all tints at 100. It returns null when that patch is absent, and it forces the
        /// density response to None before the default target is generated.
        /// </summary>
        private Target3ColorOverprint Create3ColorOverprint(string targetLibraryName, string cyanStr, string magentaStr, string yellowStr)
        {
            var cLab = _parser.GetInkLab(InkNumberForName("C")-1);
            var measCondition = GetMeasCondition();
            var c1ColorData = new ColorData(cLab, ATSIIConstants.EILLUM, ATSIIConstants.EDENSITYSTATUS, ECalSpaceType.CGATS5OnLab, measCondition);
            var mLab = _parser.GetInkLab(InkNumberForName("M") - 1);
            var c2ColorData = new ColorData(mLab, ATSIIConstants.EILLUM, ATSIIConstants.EDENSITYSTATUS, ECalSpaceType.CGATS5OnLab, measCondition);
            var yLab = _parser.GetInkLab(InkNumberForName("Y") - 1);
            var c3ColorData = new ColorData(yLab, ATSIIConstants.EILLUM, ATSIIConstants.EDENSITYSTATUS, ECalSpaceType.CGATS5OnLab, measCondition);

            var libraryColorGroup = new TemplateColorGroup { Name = targetLibraryName };
            var targetColor = TargetColor.Create3ColorOverprint(libraryColorGroup, cyanStr, libraryColorGroup, 0, null, 
                new List<ColorData>() { c1ColorData }, magentaStr, libraryColorGroup, 0, null, new List<ColorData>() { c2ColorData },
                yellowStr, libraryColorGroup, 0, null, new List<ColorData>() { c3ColorData });

            targetColor.DensityResponse = EDensityResponse.None;
            Target3ColorOverprint target = _defaultTargetGenerator.GenerateDefaultTarget3ColorOverprintForTargetColor(targetColor);

            // Fixed at 100 for all three inks, so only the solid three-color patch qualifies.
            var labCoord = GetLabFor3ColorOverprint(100, 100, 100);
            if (labCoord.L == 0 && labCoord.a == 0 && labCoord.b == 0)
            {
                return null;
            }
            var tarTolData = target.GetThreeColorOverprintLTarTol(measCondition);
            var newTarTolData = new TarTolData(tarTolData.ActionTolerance, tarTolData.ControlTolerance, labCoord.L, measCondition);
            target.SetTarTolData(targetColor, EAttributeType.Lstar, measCondition, newTarTolData);

            tarTolData = target.GetThreeColorOverprintATarTol(measCondition);
            newTarTolData = new TarTolData(tarTolData.ActionTolerance, tarTolData.ControlTolerance, labCoord.a, measCondition);
            target.SetTarTolData(targetColor, EAttributeType.Astar, measCondition, newTarTolData);

            tarTolData = target.GetThreeColorOverprintBTarTol(measCondition);
            newTarTolData = new TarTolData(tarTolData.ActionTolerance, tarTolData.ControlTolerance, labCoord.b, measCondition);
            target.SetTarTolData(targetColor, EAttributeType.Bstar, measCondition, newTarTolData);

            return target;
        }

        /// <summary>
        /// Builds a CMY gray balance target for tint percents pct1, pct2 and pct3, taking its Lab
        /// targets from the three-unit patch with exactly those tints; returns null when no such
        /// patch exists.
        /// </summary>
        private TargetGrayBalance CreateGrayBalance(string targetLibraryName, 
            string cyanStr, string magentaStr, string yellowStr, int pct1, int pct2, int pct3)
        {
            var cLab = _parser.GetInkLab(InkNumberForName("C")-1);
            var measCondition = GetMeasCondition();
            var c1ColorData = new ColorData(cLab, ATSIIConstants.EILLUM, ATSIIConstants.EDENSITYSTATUS, ECalSpaceType.CGATS5OnLab, measCondition);
            var mLab = _parser.GetInkLab(InkNumberForName("M") - 1);
            var c2ColorData = new ColorData(mLab, ATSIIConstants.EILLUM, ATSIIConstants.EDENSITYSTATUS, ECalSpaceType.CGATS5OnLab, measCondition);
            var yLab = _parser.GetInkLab(InkNumberForName("Y") - 1);
            var c3ColorData = new ColorData(yLab, ATSIIConstants.EILLUM, ATSIIConstants.EDENSITYSTATUS, ECalSpaceType.CGATS5OnLab, measCondition);

            var libraryColorGroup = new TemplateColorGroup { Name = targetLibraryName };
            var targetColor = TargetColor.CreateGrayBalance(libraryColorGroup, cyanStr, libraryColorGroup, 0, null, new List<ColorData>() { c1ColorData }, pct1,
                magentaStr, libraryColorGroup, 0, null, new List<ColorData>() { c2ColorData }, pct2, yellowStr, libraryColorGroup, 0, null, new List<ColorData>() { c3ColorData }, pct3);
            TargetGrayBalance target = _defaultTargetGenerator.GenerateDefaultTargetGrayBalanceForTargetColor(targetColor);

            // pct1 to pct3 are compared by position with the patch's TintPercents, while the inks
            // only need to be present in PrintingUnits in any order, so the file's tint order must
            // line up with pct1, pct2 and pct3.
            var labCoord = GetLabFor3ColorOverprint(pct1, pct2, pct3);
            if (labCoord.L == 0 && labCoord.a == 0 && labCoord.b == 0)
            {
                return null;
            }
            var tarTolData = target.GetGrayBalanceLTarTol(measCondition);
            var newTarTolData = new TarTolData(tarTolData.ActionTolerance, tarTolData.ControlTolerance, labCoord.L, measCondition);
            target.SetTarTolData(targetColor, EAttributeType.Lstar, measCondition, newTarTolData);

            tarTolData = target.GetGrayBalanceATarTol(measCondition);
            newTarTolData = new TarTolData(tarTolData.ActionTolerance, tarTolData.ControlTolerance, labCoord.a, measCondition);
            target.SetTarTolData(targetColor, EAttributeType.Astar, measCondition, newTarTolData);

            tarTolData = target.GetGrayBalanceBTarTol(measCondition);
            newTarTolData = new TarTolData(tarTolData.ActionTolerance, tarTolData.ControlTolerance, labCoord.b, measCondition);
            target.SetTarTolData(targetColor, EAttributeType.Bstar, measCondition, newTarTolData);

            if (_isG7Targets)
            {
                // There are two ways to set the G7 neutral-density tolerance. When the default
                // target already has an ND entry, it is replaced with a symmetric span. Otherwise
                // a new list is filled with a one-sided span that is widened for dark patches.
                if (target.HasGrayBalanceTarTol(EAttributeType.NeutralDensity, measCondition))
                {
                    var dynamicG7 = new DynamicG7();
                    var substrateLab = _parser.GetSubstrateLab();
                    // Converts the patch L* into a target neutral density relative to the
                    // substrate L*.
                    var targetND = dynamicG7.GetTargetNDFromTargetLValue(substrateLab.L, labCoord.L);
                                         
                    tarTolData = target.GetGrayBalanceNeutralDensityTarTol(measCondition);
                    ATSIIAppsHelper.GetG7TolerancesIniFile().SetUseCustomIniFile(false);
                    double cmygb_max_dl = ATSIIAppsHelper.GetG7TolerancesIniFile().GetCMYGraybalanceWeightedDeltaLMaxDE();

                    var nd_limit_plus = dynamicG7.GetTargetNDFromTargetLValue(substrateLab.L, labCoord.L + cmygb_max_dl);
                    var nd_limit_minus = dynamicG7.GetTargetNDFromTargetLValue(substrateLab.L, labCoord.L - cmygb_max_dl);
                    // The tolerance is half the ND span between L* minus and L* plus the allowed
                    // weighted deltaL. If the two calls return 0.50 for L*-dl and 0.40 for L*+dl,
                    // nd_tolerance is 0.05, giving control 0.05 and action 0.025.
                    var nd_tolerance = (nd_limit_minus - nd_limit_plus) / 2;

                    newTarTolData = new TarTolData(nd_tolerance * 0.5, nd_tolerance, targetND, measCondition);
                    target.SetTarTolData(targetColor, EAttributeType.NeutralDensity, measCondition, newTarTolData);
                }
                else
                {
                    // Starting from an empty list means the target ends up holding exactly the one
                    // ND entry added below.
                    target.GrayBalanceNeutralDensityTarTol = new List<TarTolData>();

                    var dynamicG7 = new DynamicG7();
                    var substrateLab = _parser.GetSubstrateLab();
                    var targetND = dynamicG7.GetTargetNDFromTargetLValue(substrateLab.L, labCoord.L);

                    tarTolData = target.GetGrayBalanceNeutralDensityTarTol(measCondition);

                    ATSIIAppsHelper.GetG7TolerancesIniFile().SetUseCustomIniFile(false);
                    double cmygb_max_dl = ATSIIAppsHelper.GetG7TolerancesIniFile().GetCMYGraybalanceWeightedDeltaLMaxDE();
                    if (target.TargetColor.SupportsTintPercent1)
                    {
                        // Widens the allowed L* spread for darker gray patches: dl becomes
                        // dl * (1 + max((TintPercent1 - 50) / 50 * 0.75, 0)). At 50% or
                        // below the factor is 0, so dl is unchanged. At 70% it is 20/50*0.75 =
                        // 0.3, so dl grows by 30%. At 100% it reaches 0.75, so dl is multiplied by
                        // 1.75.
                        cmygb_max_dl += cmygb_max_dl * Math.Max((target.TargetColor.TintPercent1 - 50) / 50.0 * 0.75, 0.0);
                    }

                    // Only the lighter side is measured. With patch L* 50 and a widened dl of 3,
                    // the ND at L* 53 is compared with targetND; the absolute difference becomes
                    // the control tolerance and half of it the action tolerance.
                    var substrateMaxDiff = labCoord.L  + cmygb_max_dl;
                    substrateMaxDiff = Math.Abs(dynamicG7.GetTargetNDFromTargetLValue(substrateLab.L, substrateMaxDiff) - targetND);
                    newTarTolData = new TarTolData(substrateMaxDiff * 0.5, substrateMaxDiff, targetND, measCondition);
                    target.GrayBalanceNeutralDensityTarTol.Add(newTarTolData);
                }
            }
            
            return target;
        }

        /// <summary>
        /// Returns the Lab of the first two-unit patch holding the pair at full strength, or a
        /// default, all-zero CIELABCOORD when there is none.
        /// </summary>
        private ColorStructs.CIELABCOORD GetLabFor2ColorOverprint(EnumOverprintType type)
        {
            var cyanInkNum = InkNumberForName("C");
            var magentaInkNum = InkNumberForName("M");
            var yellowInkNum = InkNumberForName("Y");
            int inkNum1 = 0, inkNum2 = 0;
            switch (type)
            {
                case EnumOverprintType.CM:
                    inkNum1 = cyanInkNum;
                    inkNum2 = magentaInkNum;
                    break;
                case EnumOverprintType.CY:
                    inkNum1 = cyanInkNum;
                    inkNum2 = yellowInkNum;
                    break;
                case EnumOverprintType.MY:
                    inkNum1 = magentaInkNum;
                    inkNum2 = yellowInkNum;
                    break;
            }

            // Contains accepts the two units in either order, and since both tints must be 100,
            // the order of TintPercents does not matter here.
            var patch = _parser.GetPatches().Where(p => p.PrintingUnits.Length == 2).FirstOrDefault(p =>
                p.PrintingUnits.Contains(inkNum1) && p.PrintingUnits.Contains(inkNum2) && p.TintPercents[0] == 100 && p.TintPercents[1] == 100);
            if (patch == null)
            {
                return new ColorStructs.CIELABCOORD();
            }
            return patch.Lab;
        }

        /// <summary>
        /// Same lookup for three-unit patches containing cyan, magenta and yellow; the first match
        /// wins if the file repeats a combination.
        /// </summary>
        private ColorStructs.CIELABCOORD GetLabFor3ColorOverprint(int pct1, int pct2, int pct3)
        {
            var cyanInkNum = InkNumberForName("C");
            var magentaInkNum = InkNumberForName("M");
            var yellowInkNum = InkNumberForName("Y");

            var patch = _parser.GetPatches().Where(p => p.PrintingUnits.Length == 3).FirstOrDefault(p =>
                p.PrintingUnits.Contains(cyanInkNum) && p.PrintingUnits.Contains(magentaInkNum) && p.PrintingUnits.Contains(yellowInkNum) && 
                p.TintPercents[0] == pct1 && p.TintPercents[1] == pct2 && p.TintPercents[2] == pct3);
            if (patch == null)
            {
                return new ColorStructs.CIELABCOORD();
            }
            return patch.Lab;
        }

        /// <summary>
        /// Overwrites each target's color group name with targetLibraryName, then stores the
        /// targets one by one in list order; an empty list stores nothing.
        /// </summary>
        public void ValidateAndStoreTargets(string targetLibraryName, List<Target> targets)
        {
            foreach (var target in targets)
            {
                target.TargetColor.ColorGroupName = targetLibraryName;
                _libraryImportSupportModel.StoreTarget(target);
            }   
        }
      
        /// <summary>
        /// Builds the paper target; its stored color uses substrate reflectance when the parser has
        /// it and substrate Lab otherwise.
        /// </summary>
        private Target CreatePaper(string targetLibraryName, string colorName, EDensityResponse densityResponse)
        {
            var substrateLab = _parser.GetSubstrateLab();
            var substrateRefl = _parser.GetSubstrateRefls();
            var measCondition = GetMeasCondition();
            ColorData colorData;
            if (substrateRefl != null)
            {
                colorData = new ColorData(substrateRefl, ATSIIConstants.EILLUM, ATSIIConstants.EDENSITYSTATUS, ECalSpaceType.CGATS5OnLab, measCondition);
            }
            else
            {
                colorData = new ColorData(substrateLab, ATSIIConstants.EILLUM, ATSIIConstants.EDENSITYSTATUS, ECalSpaceType.CGATS5OnLab, measCondition);
            }
            var templateColorGroup = new TemplateColorGroup { Name = targetLibraryName };
            var targetColor = TargetColor.CreatePaper(colorName, templateColorGroup, 0, null, new List<ColorData>() { colorData }, densityResponse);
            var target = _defaultTargetGenerator.GenerateDefaultTargetPaperForTargetColor(targetColor);

            // The L*, a* and b* targets always come from substrate Lab, even when the color data
            // above was built from reflectance.
            var tarTolData = target.GetPaperLTarTol(measCondition);
            var newTarTolData = new TarTolData(tarTolData.ActionTolerance, tarTolData.ControlTolerance, substrateLab.L, measCondition);
            target.SetTarTolData(targetColor, EAttributeType.Lstar, measCondition, newTarTolData);

            tarTolData = target.GetPaperATarTol(measCondition);
            newTarTolData = new TarTolData(tarTolData.ActionTolerance, tarTolData.ControlTolerance, substrateLab.a, measCondition);
            target.SetTarTolData(targetColor, EAttributeType.Astar, measCondition, newTarTolData);

            tarTolData = target.GetPaperBTarTol(measCondition);
            newTarTolData = new TarTolData(tarTolData.ActionTolerance, tarTolData.ControlTolerance, substrateLab.b, measCondition);
            target.SetTarTolData(targetColor, EAttributeType.Bstar, measCondition, newTarTolData);

            if (_isG7Targets)
            {
                if (target.HasPaperTarTol(EAttributeType.deltaE, measCondition))
                {
                    ATSIIAppsHelper.GetG7TolerancesIniFile().SetUseCustomIniFile(false);
                    var substrate_de = ATSIIAppsHelper.GetG7TolerancesIniFile().GetPaperDE();
                    newTarTolData = new TarTolData(substrate_de * 0.5, substrate_de, 0.0, measCondition);
                    target.SetTarTolData(targetColor, EAttributeType.deltaE, measCondition, newTarTolData);
                }
            }

            return target;
        }

        /// <summary>
        /// Builds a solid ink target for the ink whose CGATS name is cgatsName, then fills the tint
        /// entries at the default tint percents from single-ink patches.
        /// </summary>
        private Target CreateSolidAndTints(string targetLibraryName, string colorName, string cgatsName, EDensityResponse densityResponse)
        {
            var inkLab = _parser.GetInkLab(InkNumberForName(cgatsName) - 1);
            var inkRefl = _parser.GetInkRefls(InkNumberForName(cgatsName) - 1);
            var paperLab = _parser.GetSubstrateLab();
            var measCondition = GetMeasCondition();
            
            ColorData colorData;
            // Reflectance is preferred over Lab for the stored color, as for paper.
            if (inkRefl != null)
            {
                colorData = new ColorData(inkRefl, ATSIIConstants.EILLUM, ATSIIConstants.EDENSITYSTATUS, ECalSpaceType.CGATS5OnLab, measCondition);
            }
            else
            {
                colorData = new ColorData(inkLab, ATSIIConstants.EILLUM, ATSIIConstants.EDENSITYSTATUS, ECalSpaceType.CGATS5OnLab, measCondition);
            }

            var templateColorGroup = new TemplateColorGroup { Name = targetLibraryName };
            var targetColor = TargetColor.CreateSolid(colorName, templateColorGroup, 0, null, new List<ColorData>() { colorData }, densityResponse);
            var tintPercents = _settings.LoadDefaultTintPercents();

            // The standard type is set before the default target is generated, so the generator
            // receives a color already marked G7.
            if (_isG7Targets)
            {
                targetColor.StandardType = EStandardType.G7;
            }
            var target = _defaultTargetGenerator.GenerateDefaultTargetInkForTargetColor(targetColor);

            if (_isG7Targets)
            {
                if (target.HasSolidTarTol(EAttributeType.deltaE, measCondition))
                {
                    ATSIIAppsHelper.GetG7TolerancesIniFile().SetUseCustomIniFile(false);
                    double de = 0.0;
                    // Picks the solid deltaE by density response: Cyan, Magenta and Yellow use
                    // their own values, and None uses the black value. Black arrives with None
                    // from ImportTargets; a response outside these four leaves de at 0, which
                    // makes both tolerances 0.
                    if (targetColor.DensityResponse == EDensityResponse.Cyan)
                    {
                        de = ATSIIAppsHelper.GetG7TolerancesIniFile().GetCyanSolidDE();
                    }
                    else if (targetColor.DensityResponse == EDensityResponse.Magenta)
                    {
                        de = ATSIIAppsHelper.GetG7TolerancesIniFile().GetMagentaSolidDE();
                    }
                    else if (targetColor.DensityResponse == EDensityResponse.Yellow)
                    {
                        de = ATSIIAppsHelper.GetG7TolerancesIniFile().GetYellowSolidDE();
                    }
                    else if (targetColor.DensityResponse == EDensityResponse.None)
                    {
                        de = ATSIIAppsHelper.GetG7TolerancesIniFile().GetBlackSolidDE();
                    }
                    var newTarTolData = new TarTolData(de * 0.5, de, 0.0, measCondition);
                    target.SetTarTolData(targetColor, EAttributeType.deltaE, measCondition, newTarTolData);
                }
            }

            // Each default tint percent is looked up on its own; a tint missing from the file
            // keeps whatever the generator gave it.
            for (int i = 0; i < tintPercents.Length; i++)
            {
                var tintPercent = tintPercents[i];
                var labCoord = GetLabForTint(InkNumberForName(cgatsName), tintPercent);  
                if (labCoord.L == 0 && labCoord.a == 0 && labCoord.b == 0)
                {
                    continue;
                }
                // As for the solid, the default tolerances are kept and only the target value
                // becomes the measured patch value.
                var tarTolData = target.GetTintTarTol(tintPercent, EAttributeType.Lstar, measCondition);
                var newTarTolData = new TarTolData(tarTolData.ActionTolerance, tarTolData.ControlTolerance, labCoord.L, measCondition);
                target.SetTintLTarTol(tintPercent, new List<TarTolData>() { newTarTolData });

                tarTolData = target.GetTintTarTol(tintPercent, EAttributeType.Astar, measCondition);
                newTarTolData = new TarTolData(tarTolData.ActionTolerance, tarTolData.ControlTolerance, labCoord.a, measCondition);
                target.SetTintATarTol(tintPercent, new List<TarTolData>() { newTarTolData });

                tarTolData = target.GetTintTarTol(tintPercent, EAttributeType.Bstar, measCondition);
                newTarTolData = new TarTolData(tarTolData.ActionTolerance, tarTolData.ControlTolerance, labCoord.b, measCondition);
                target.SetTintBTarTol(tintPercent, new List<TarTolData>() { newTarTolData });

                if (_isG7Targets)
                {
                    if (target.HasTintTarTol(tintPercent, EAttributeType.deltaE, measCondition))
                    {
                        ATSIIAppsHelper.GetG7TolerancesIniFile().SetUseCustomIniFile(false);
                        double de = 0.0;
                        // Tints reuse the solid deltaE of their ink, chosen in the same order as
                        // for the solid above.
                        if (targetColor.DensityResponse == EDensityResponse.Cyan)
                        {
                            de = ATSIIAppsHelper.GetG7TolerancesIniFile().GetCyanSolidDE();
                        }
                        else if (targetColor.DensityResponse == EDensityResponse.Magenta)
                        {
                            de = ATSIIAppsHelper.GetG7TolerancesIniFile().GetMagentaSolidDE();
                        }
                        else if (targetColor.DensityResponse == EDensityResponse.Yellow)
                        {
                            de = ATSIIAppsHelper.GetG7TolerancesIniFile().GetYellowSolidDE();
                        }
                        else if (targetColor.DensityResponse == EDensityResponse.None)
                        {
                            de = ATSIIAppsHelper.GetG7TolerancesIniFile().GetBlackSolidDE();
                        }
                        newTarTolData = new TarTolData(de * 0.5, de, 0.0, measCondition);
                        target.SetTintTarTol(tintPercent, EAttributeType.deltaE, measCondition, newTarTolData);
                    }

                    if (target.HasTintTarTol(tintPercent, EAttributeType.NeutralDensity, measCondition))
                    {
                        // The neutral-density tolerance is only computed for the ink with density
                        // response None, which is black here, using the paper L* read at the start
                        // of the method.
                        if (targetColor.DensityResponse == EDensityResponse.None)
                        {
                            var dynamicG7 = new DynamicG7();
                            var targetND = dynamicG7.GetTargetNDFromTargetLValue(paperLab.L, labCoord.L);

                            ATSIIAppsHelper.GetG7TolerancesIniFile().SetUseCustomIniFile(false);
                            double k_graybalance_max_dl = ATSIIAppsHelper.GetG7TolerancesIniFile().GetKGraybalanceWeightedDeltaLMaxDE();

                            var nd_limit_plus = dynamicG7.GetTargetNDFromTargetLValue(paperLab.L, labCoord.L + k_graybalance_max_dl);
                            var nd_limit_minus = dynamicG7.GetTargetNDFromTargetLValue(paperLab.L, labCoord.L - k_graybalance_max_dl);
                            // Same symmetric ND span as in the gray balance, but with the K gray
                            // balance weighted deltaL as the allowed spread.
                            var nd_tolerance = (nd_limit_minus - nd_limit_plus) / 2;

                            tarTolData = target.GetTintTarTol(tintPercent, EAttributeType.NeutralDensity, measCondition);
                            newTarTolData = new TarTolData(nd_tolerance * 0.5, nd_tolerance, targetND, measCondition);
                            target.SetTintNeutralDensityTarTol(tintPercent, new List<TarTolData>() { newTarTolData });
                        }
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// Returns the Lab of the first single-unit patch printed with inkNum at exactly
        /// tintPercent, or an all-zero Lab when none exists.
        /// </summary>
        private ColorStructs.CIELABCOORD GetLabForTint(int inkNum, int tintPercent)
        {
            var patch = _parser.GetPatches().FirstOrDefault(
                p => p.PrintingUnits.Length == 1 && p.PrintingUnits[0] == inkNum && p.TintPercents[0] == tintPercent);
            if (patch == null)
            {
                return new ColorStructs.CIELABCOORD();
            }
            return patch.Lab;
        }

        /// <summary>
        /// Returns the 1-based position of cgatsName among the first four ink names in the file,
        /// checked in order so the first match wins; any other name throws ApplicationException.
        /// Every ink lookup in the class rests on this, including the minus-one indexes used with
        /// GetInkLab and GetInkRefls.
        /// </summary>
        public int InkNumberForName(string cgatsName)
        {
            if (_parser.GetInkName(0) == cgatsName)
            {
                return 1;
            }
            if (_parser.GetInkName(1) == cgatsName)
            {
                return 2;
            }
            if (_parser.GetInkName(2) == cgatsName)
            {
                return 3;
            }
            if (_parser.GetInkName(3) == cgatsName)
            {
                return 4;
            }
            throw new ApplicationException("ink name not found");
        }
    }
}
