// Stand-in for the pieces of the maker's core library that the CGATS import uses (ATSIICore): the default
// illuminant and density status, the core string bundle, the G7 tolerances settings file and the G7
// neutral-density calculation (ATSIICore.Calculations.DynamicG7).
// The G7 tolerances file is INI text: section [G7Tolerances] with the keys PaperDE, CyanSolidDE, MagentaSolidDE,
// YellowSolidDE, BlackSolidDE, TwoColorOverprintsDE, CMYGraybalanceWeightedDeltaLMaxDE and
// KGraybalanceWeightedDeltaLMaxDE. The built-in one is G7Tolerances.ini next to the program; the custom one is
// G7Tolerances.ini in the user's application-data folder "TargetLibrary".
using System;
using System.Globalization;
using System.IO;
using AlraLio.ColorEnumerations;
using AlraLio.Localization;
using AlraLio.Utility.IniFile;

namespace ATSIICore
{
    public static class ATSIIConstants
    {
        public static readonly EIllumObs EILLUM = EIllumObs.D50_2;
        public static readonly EDensityStatus EDENSITYSTATUS = EDensityStatus.DS_T;
    }

    /// <summary>The core library's strings (Paper, Cyan, Magenta, Yellow, Black).</summary>
    public class ResourceBundleATSIICore : ResourceBundle
    {
        private static readonly ResourceBundleATSIICore Instance = new ResourceBundleATSIICore();

        private ResourceBundleATSIICore()
        {
        }

        public static ResourceBundle GetResourceBundle()
        {
            return Instance;
        }

        protected override string GetResXStringLocation()
        {
            return "Stubs.Resources.ATSIICoreStrings";
        }
    }

    public static class ATSIIAppsHelper
    {
        private static readonly G7TolerancesIniFile G7Tolerances = new G7TolerancesIniFile();

        /// <summary>The one G7 tolerances settings object of the program.</summary>
        public static G7TolerancesIniFile GetG7TolerancesIniFile()
        {
            return G7Tolerances;
        }
    }

    /// <summary>The G7 tolerances, read from the built-in or the user's custom settings file.</summary>
    public class G7TolerancesIniFile
    {
        private const string FILE = "G7Tolerances.ini";
        private bool _useCustomIniFile;

        public void SetUseCustomIniFile(bool useCustomIniFile)
        {
            _useCustomIniFile = useCustomIniFile;
        }

        public double GetPaperDE() => Read("PaperDE");
        public double GetCyanSolidDE() => Read("CyanSolidDE");
        public double GetMagentaSolidDE() => Read("MagentaSolidDE");
        public double GetYellowSolidDE() => Read("YellowSolidDE");
        public double GetBlackSolidDE() => Read("BlackSolidDE");
        public double GetTwoColorOverprintsDE() => Read("TwoColorOverprintsDE");
        public double GetCMYGraybalanceWeightedDeltaLMaxDE() => Read("CMYGraybalanceWeightedDeltaLMaxDE");
        public double GetKGraybalanceWeightedDeltaLMaxDE() => Read("KGraybalanceWeightedDeltaLMaxDE");

        private double Read(string key)
        {
            string folder = _useCustomIniFile
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TargetLibrary")
                : AppDomain.CurrentDomain.BaseDirectory;
            string value = new INIFileFactory(folder).ReadValue(FILE, "G7Tolerances", key);
            if (value == null)
            {
                throw new ApplicationException("The G7 tolerance " + key + " is missing from " + Path.Combine(folder, FILE) + ".");
            }
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}

namespace ATSIICore.Calculations
{
    public class DynamicG7
    {
        /// <summary>
        /// The neutral density of a grey of lightness L* seen against paper of lightness paperL:
        /// log10(Y_paper / Y), with Y from L* by the CIE formula.
        /// </summary>
        public double GetTargetNDFromTargetLValue(double paperL, double L)
        {
            return Math.Log10(LightnessToY(paperL) / LightnessToY(L));
        }

        private static double LightnessToY(double L)
        {
            const double kappa = 24389.0 / 27.0;
            return L > 8 ? Math.Pow((L + 16) / 116, 3) : L / kappa;
        }
    }
}
