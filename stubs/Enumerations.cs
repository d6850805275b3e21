// Stand-in for the enumerations and colour structs of the maker's colour libraries
// (AlraLio.ColorEnumerations, ColorBar, ATSIICore, AlraLio.Utility.Application).
// A name that the code uses under two spellings for one meaning is declared as an alias.
namespace AlraLio.ColorEnumerations
{
    public enum EIllumObs { eUnknown = -1, D50_2 = 0, D65_10, D50_2Deg = D50_2, DE50CIE2 = D50_2 }

    public enum EDensityStatus
    {
        DS_A, DS_E, DS_I, DS_T, DS_Spectral, DS_Spectral_X, DS_HiFi, DS_Hexachrome, DS_EX, DS_TXP,
        E = DS_E, T = DS_T, StatusE = DS_E, Status_T = DS_T, ISOCompA = DS_A
    }

    public enum DeviceMeasurementCondition
    {
        NotAssigned = -1, DMC_M0 = 0, DMC_M1, DMC_M3, BestMatch,
        undefined = NotAssigned, M0 = DMC_M0, M1 = DMC_M1, M3 = DMC_M3
    }

    public enum ECalSpaceType { UNKNOWN = -1, Lab = 0, XRGA, CGATS5OnLab, EXTERNAL_DEVICE }
}

namespace AlraLio.ColorEnumerations.ColorStructs
{
    public struct CIELABCOORD
    {
        public double L;
        public double a;
        public double b;

        public CIELABCOORD(double l, double a, double b)
        {
            L = l;
            this.a = a;
            this.b = b;
        }
    }
}

namespace ColorBar
{
    public enum EPatchType
    {
        PTC_Paper, PTC_Solid, PTC_Graybalance, PTC_Tint, PTC_Overprint, General, Highlight, VLVU, Fogging,
        Paper = PTC_Paper, Solid = PTC_Solid, SamplePatch = PTC_Solid, Overprint = PTC_Overprint,
        Process = PTC_Graybalance, GrayBalance = PTC_Graybalance
    }
}

namespace ATSIICore
{
    public enum EDeltaECalculation { Base }
}

namespace ATSIICore.Targets
{
    public enum ETargetType { CHARACTERIZED, TEMPLATE, COMPOSITE }

    public enum EStandardType { StandardSpectral, etOEM_ISO, etOEM_G7, ISO13655 = etOEM_ISO, G7 = etOEM_G7 }

    public enum EAttributeType
    {
        Lstar, Astar, Bstar, DeltaE_Lab, DeltaE00, DeltaE_Lab_ab, DeltaE_Lab_L, NonAbsOrHalftone, NeutralDensity,
        ColorBarTVI, Density, A = Astar, B = Bstar, deltaE = DeltaE_Lab
    }

    public enum EDensityResponse
    {
        StatusAStyle, StatusTStyle, SpectralDensity, None, Cyan, Magenta, Yellow, Error, Undefined = StatusAStyle
    }

    public enum EGrayBalanceType { ThreeColorOverprint, TwoColorGraybalance, FourColorOverprint }
}

namespace ATSIICore.Editors
{
    public enum EEditorType { TargetLibraryEditor }
}

namespace AlraLio.Utility.Application
{
    public enum EApplicationType { InkAccess }
}
