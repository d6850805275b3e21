// Stand-in for the maker's colour model of targets (ATSIICore, ATSIICore.Targets): colour groups (target
// libraries), target colours with their measured colour data, and the rule for valid colour names.
// Reflectances are kept in percent (31 values, 400-700 nm, for the computations in AlraLio.ColorMath).
using System;
using System.Collections.Generic;
using System.Linq;
using AlraLio.ColorEnumerations;
using AlraLio.ColorEnumerations.ColorStructs;
using AlraLio.ColorMath;
using ColorBar;

namespace ATSIICore
{
    /// <summary>A colour group: a target library, local or from an online palette.</summary>
    public class TemplateColorGroup
    {
        public string Name { get; set; }

        /// <summary>The online palette's id, or null for a local library.</summary>
        public string PLPaletteOID { get; set; }

        public int PLVersion { get; set; }

        public DateTime? PLExpiration { get; set; }

        public int PLStatus { get; set; }

        public bool IsFromPantoneLive
        {
            get { return PLPaletteOID != null; }
        }
    }

    /// <summary>Names one colour of one colour group; two keys with the same names are equal.</summary>
    public class ColorKey
    {
        public ColorKey(string colorName, string groupName)
        {
            ColorName = colorName;
            GroupName = groupName;
        }

        public string ColorName { get; }

        public string GroupName { get; }

        public override bool Equals(object obj)
        {
            var other = obj as ColorKey;
            return other != null && other.ColorName == ColorName && other.GroupName == GroupName;
        }

        public override int GetHashCode()
        {
            return (ColorName ?? string.Empty).GetHashCode() ^ (GroupName ?? string.Empty).GetHashCode();
        }
    }
}

namespace ATSIICore.Targets
{
    /// <summary>
    /// One measurement of a colour: a reflectance spectrum (percent) and/or CIELAB, with the densities, illuminant and
    /// observer, density status, calibration standard and measurement conditions it was taken with.
    /// </summary>
    public class ColorData
    {
        public enum EColorDataType { SPECTRO_STANDARD, LAB_ONLY }

        private readonly double[] _refls;
        private readonly CIELABCOORD? _lab;
        private readonly StatusDensities _densities;
        private readonly EIllumObs _illumObs;
        private readonly EDensityStatus _densityStatus;
        private ECalSpaceType _calSpaceType;

        protected ColorData()
        {
        }

        /// <summary>A spectrum; the measurement condition is both the colorimetric and the densitometric one.</summary>
        public ColorData(double[] refls, EIllumObs illumObs, EDensityStatus densityStatus, ECalSpaceType calSpaceType,
            DeviceMeasurementCondition measurementCondition = DeviceMeasurementCondition.NotAssigned)
            : this(refls, null, null, illumObs, densityStatus, calSpaceType, measurementCondition, measurementCondition)
        {
        }

        /// <summary>A CIELAB value; the measurement condition is both the colorimetric and the densitometric one.</summary>
        public ColorData(CIELABCOORD lab, EIllumObs illumObs, EDensityStatus densityStatus, ECalSpaceType calSpaceType,
            DeviceMeasurementCondition measurementCondition)
            : this(null, lab, null, illumObs, densityStatus, calSpaceType, measurementCondition, measurementCondition)
        {
        }

        /// <summary>A spectrum with its measured densities.</summary>
        public ColorData(double[] refls, double v, double c, double m, double y, EIllumObs illumObs, EDensityStatus densityStatus,
            ECalSpaceType calSpaceType, DeviceMeasurementCondition colorimetric, DeviceMeasurementCondition densitometric)
            : this(refls, null, new StatusDensities(v, c, m, y), illumObs, densityStatus, calSpaceType, colorimetric, densitometric)
        {
        }

        /// <summary>A spectrum with its measured densities and CIELAB.</summary>
        public ColorData(double[] refls, ECalSpaceType calSpaceType, DeviceMeasurementCondition colorimetric,
            DeviceMeasurementCondition densitometric, double v, double c, double m, double y, EDensityStatus densityStatus,
            EIllumObs illumObs, CIELABCOORD lab)
            : this(refls, lab, new StatusDensities(v, c, m, y), illumObs, densityStatus, calSpaceType, colorimetric, densitometric)
        {
        }

        internal ColorData(double[] refls, CIELABCOORD? lab, StatusDensities densities, EIllumObs illumObs,
            EDensityStatus densityStatus, ECalSpaceType calSpaceType, DeviceMeasurementCondition colorimetric,
            DeviceMeasurementCondition densitometric)
        {
            _refls = refls;
            _lab = lab;
            _densities = densities;
            _illumObs = illumObs;
            _densityStatus = densityStatus;
            _calSpaceType = calSpaceType;
            ColorimetricMeasurementCondition = colorimetric;
            DensitometricMeasurementCondition = densitometric;
        }

        public DeviceMeasurementCondition ColorimetricMeasurementCondition { get; }

        public DeviceMeasurementCondition DensitometricMeasurementCondition { get; }

        public virtual bool IsReflsAvailable()
        {
            return _refls != null;
        }

        /// <summary>True when CIELAB was measured, or can be computed from a D50/2-degree spectrum.</summary>
        public virtual bool IsLabAvailable()
        {
            return _lab.HasValue || (ColorLib.IsSpectrum(_refls) && _illumObs == EIllumObs.D50_2);
        }

        /// <summary>The reflectances as they were given (percent).</summary>
        public virtual double[] GetRefls()
        {
            return _refls;
        }

        /// <summary>The reflectance (percent) of one band.</summary>
        public double GetRefls(int index)
        {
            return _refls[index];
        }

        /// <summary>The measured CIELAB, else the one computed from the spectrum.</summary>
        public virtual CIELABCOORD GetLab()
        {
            if (_lab.HasValue)
            {
                return _lab.Value;
            }
            if (!IsLabAvailable())
            {
                throw new InvalidOperationException("The colour data has no CIELAB value.");
            }
            return ColorLib.ReflToLab(_refls);
        }

        public virtual EIllumObs GetIllumObs()
        {
            return _illumObs;
        }

        public EDensityStatus GetDensityStatus()
        {
            return _densityStatus;
        }

        public ECalSpaceType GetCalibrationSpaceType()
        {
            return _calSpaceType;
        }

        public void SetCalibrationSpaceType(ECalSpaceType calSpaceType)
        {
            _calSpaceType = calSpaceType;
        }

        public EColorDataType GetColorDataType()
        {
            return _refls != null ? EColorDataType.SPECTRO_STANDARD : EColorDataType.LAB_ONLY;
        }

        /// <summary>The measured densities, else those computed from the spectrum, else null.</summary>
        internal StatusDensities GetDensities()
        {
            if (_densities != null)
            {
                return _densities;
            }
            return ColorLib.IsSpectrum(_refls) ? ColorLib.ReflToDensities(_refls, null, _densityStatus) : null;
        }
    }

    /// <summary>
    /// A colour that targets are set for: a solid or paper with its own colour data, or an overprint or gray balance
    /// made of other target colours (Color1..3, with tint percentages, -1 meaning none).
    /// </summary>
    public class TargetColor
    {
        private readonly List<ColorData> _colorData;
        private readonly int[] _tintPercents;
        private readonly string _colorName;

        protected TargetColor()
        {
        }

        public TargetColor(List<ColorData> colorData, TargetColor color1, TargetColor color2, TargetColor color3,
            TemplateColorGroup colorGroup, string colorName, EPatchType colorType, EDensityResponse densityResponse,
            int tintPercent1, int tintPercent2, int tintPercent3)
        {
            _colorData = colorData ?? new List<ColorData>();
            Color1 = color1;
            Color2 = color2;
            Color3 = color3;
            ColorGroup = colorGroup;
            _colorName = colorName;
            ColorType = colorType;
            DensityResponse = densityResponse;
            _tintPercents = new[] { tintPercent1, tintPercent2, tintPercent3 };
            StandardType = EStandardType.StandardSpectral;
        }

        /// <summary>
        /// A solid with its colour data and the density response determined from it. colorId and pantoneLiveGuid
        /// identify a colour kept in a database or an online palette; this in-memory model keeps neither.
        /// </summary>
        public static TargetColor CreateSolid(string colorName, TemplateColorGroup colorGroup, int colorId, Guid? pantoneLiveGuid,
            List<ColorData> colorData)
        {
            var color = new TargetColor(colorData, null, null, null, colorGroup, colorName, EPatchType.Solid,
                EDensityResponse.Undefined, -1, -1, -1);
            color.SetDeterminedDensityResponse();
            return color;
        }

        public static TargetColor CreateSolid(string colorName, TemplateColorGroup colorGroup, int colorId, Guid? pantoneLiveGuid,
            List<ColorData> colorData, EDensityResponse densityResponse)
        {
            return new TargetColor(colorData, null, null, null, colorGroup, colorName, EPatchType.Solid, densityResponse, -1, -1, -1);
        }

        public static TargetColor CreatePaper(string colorName, TemplateColorGroup colorGroup, int colorId, Guid? pantoneLiveGuid,
            List<ColorData> colorData, EDensityResponse densityResponse)
        {
            return new TargetColor(colorData, null, null, null, colorGroup, colorName, EPatchType.Paper, densityResponse, -1, -1, -1);
        }

        /// <summary>The solid overprint of two inks, named "ink1+ink2".</summary>
        public static TargetColor CreateOverprint(TemplateColorGroup colorGroup,
            string colorName1, TemplateColorGroup colorGroup1, int colorId1, Guid? pantoneLiveGuid1, List<ColorData> colorData1,
            string colorName2, TemplateColorGroup colorGroup2, int colorId2, Guid? pantoneLiveGuid2, List<ColorData> colorData2)
        {
            TargetColor ink1 = CreateSolid(colorName1, colorGroup1, colorId1, pantoneLiveGuid1, colorData1);
            TargetColor ink2 = CreateSolid(colorName2, colorGroup2, colorId2, pantoneLiveGuid2, colorData2);
            var color = new TargetColor(null, ink1, ink2, null, colorGroup, colorName1 + "+" + colorName2, EPatchType.Overprint,
                EDensityResponse.Undefined, -1, -1, -1);
            color.SetDeterminedDensityResponse();
            return color;
        }

        /// <summary>The solid overprint of three inks, named "ink1+ink2+ink3".</summary>
        public static TargetColor Create3ColorOverprint(TemplateColorGroup colorGroup,
            string colorName1, TemplateColorGroup colorGroup1, int colorId1, Guid? pantoneLiveGuid1, List<ColorData> colorData1,
            string colorName2, TemplateColorGroup colorGroup2, int colorId2, Guid? pantoneLiveGuid2, List<ColorData> colorData2,
            string colorName3, TemplateColorGroup colorGroup3, int colorId3, Guid? pantoneLiveGuid3, List<ColorData> colorData3)
        {
            TargetColor ink1 = CreateSolid(colorName1, colorGroup1, colorId1, pantoneLiveGuid1, colorData1);
            TargetColor ink2 = CreateSolid(colorName2, colorGroup2, colorId2, pantoneLiveGuid2, colorData2);
            TargetColor ink3 = CreateSolid(colorName3, colorGroup3, colorId3, pantoneLiveGuid3, colorData3);
            var color = new TargetColor(null, ink1, ink2, ink3, colorGroup, colorName1 + "+" + colorName2 + "+" + colorName3,
                EPatchType.Overprint, EDensityResponse.Undefined, -1, -1, -1);
            color.SetDeterminedDensityResponse();
            return color;
        }

        /// <summary>A three-ink gray balance patch at the given tints, named "ink1_p1%+ink2_p2%+ink3_p3%".</summary>
        public static TargetColor CreateGrayBalance(TemplateColorGroup colorGroup,
            string colorName1, TemplateColorGroup colorGroup1, int colorId1, Guid? pantoneLiveGuid1, List<ColorData> colorData1, int tintPercent1,
            string colorName2, TemplateColorGroup colorGroup2, int colorId2, Guid? pantoneLiveGuid2, List<ColorData> colorData2, int tintPercent2,
            string colorName3, TemplateColorGroup colorGroup3, int colorId3, Guid? pantoneLiveGuid3, List<ColorData> colorData3, int tintPercent3)
        {
            TargetColor ink1 = CreateSolid(colorName1, colorGroup1, colorId1, pantoneLiveGuid1, colorData1);
            TargetColor ink2 = CreateSolid(colorName2, colorGroup2, colorId2, pantoneLiveGuid2, colorData2);
            TargetColor ink3 = CreateSolid(colorName3, colorGroup3, colorId3, pantoneLiveGuid3, colorData3);
            string name = string.Format("{0}_{1}%+{2}_{3}%+{4}_{5}%", colorName1, tintPercent1, colorName2, tintPercent2, colorName3, tintPercent3);
            return new TargetColor(null, ink1, ink2, ink3, colorGroup, name, EPatchType.GrayBalance, EDensityResponse.Undefined,
                tintPercent1, tintPercent2, tintPercent3);
        }

        public virtual string ColorName
        {
            get { return _colorName; }
        }

        public TemplateColorGroup ColorGroup { get; set; }

        /// <summary>The name of the colour's group; setting it names the group, which colours built with it share.</summary>
        public string ColorGroupName
        {
            get { return ColorGroup?.Name; }
            set
            {
                if (ColorGroup == null)
                    ColorGroup = new TemplateColorGroup();
                ColorGroup.Name = value;
            }
        }

        public virtual EStandardType StandardType { get; set; }

        public EDensityResponse DensityResponse { get; set; }

        public virtual List<ColorData> ColorDataList
        {
            get { return _colorData; }
        }

        public EPatchType ColorType { get; }

        public TargetColor Color1 { get; }

        public TargetColor Color2 { get; }

        public TargetColor Color3 { get; }

        public bool SupportsTintPercent1
        {
            get { return _tintPercents[0] >= 0; }
        }

        public int TintPercent1
        {
            get { return _tintPercents[0]; }
        }

        /// <summary>The three tint percents given at creation (-1 where none).</summary>
        internal int[] TintPercents
        {
            get { return _tintPercents; }
        }

        /// <summary>The condition of the first colour data (of the first component for a colour without data).</summary>
        public DeviceMeasurementCondition ColorimetricMeasurementCondition
        {
            get
            {
                ColorData first = FirstColorData();
                return first == null ? DeviceMeasurementCondition.NotAssigned : first.ColorimetricMeasurementCondition;
            }
        }

        public DeviceMeasurementCondition DensitometricMeasurementCondition
        {
            get
            {
                ColorData first = FirstColorData();
                return first == null ? DeviceMeasurementCondition.NotAssigned : first.DensitometricMeasurementCondition;
            }
        }

        /// <summary>The calibration standard of the first colour data; Lab (0) for a colour without data.</summary>
        public ECalSpaceType GetCalibrationSpaceType()
        {
            return _colorData.Count > 0 ? _colorData[0].GetCalibrationSpaceType() : ECalSpaceType.Lab;
        }

        /// <summary>
        /// The measurement conditions of the colour's data (colorimetric and densitometric); for a colour without
        /// data, those of its components.
        /// </summary>
        public IEnumerable<DeviceMeasurementCondition> GetSupportedMeasurementConditions()
        {
            if (_colorData.Count > 0)
            {
                return _colorData.SelectMany(d => new[] { d.ColorimetricMeasurementCondition, d.DensitometricMeasurementCondition })
                    .Distinct().ToList();
            }
            return Components().SelectMany(c => c.GetSupportedMeasurementConditions()).Distinct().ToList();
        }

        /// <summary>The colour data measured under the given colorimetric condition, or null.</summary>
        public ColorData ColorDataFor(DeviceMeasurementCondition measurementCondition)
        {
            return _colorData.FirstOrDefault(d => d.ColorimetricMeasurementCondition == measurementCondition);
        }

        /// <summary>
        /// Sets the density response from the colour data (ColorLibIIIEx); a colour made of components gets
        /// StatusAStyle when all of them are neutral, else SpectralDensity.
        /// </summary>
        public void SetDeterminedDensityResponse()
        {
            if (_colorData.Count > 0)
            {
                DensityResponse = ColorLibIIIEx.DetermineDensityResponse(_colorData[0]);
                return;
            }
            List<TargetColor> components = Components().ToList();
            if (components.Count == 0)
            {
                DensityResponse = EDensityResponse.Undefined;
            }
            else if (components.All(c => c.DensityResponse == EDensityResponse.StatusAStyle || c.DensityResponse == EDensityResponse.None))
            {
                DensityResponse = EDensityResponse.StatusAStyle;
            }
            else
            {
                DensityResponse = EDensityResponse.SpectralDensity;
            }
        }

        /// <summary>Color1..3, those that are set.</summary>
        internal IEnumerable<TargetColor> Components()
        {
            return new[] { Color1, Color2, Color3 }.Where(c => c != null);
        }

        private ColorData FirstColorData()
        {
            if (_colorData.Count > 0)
            {
                return _colorData[0];
            }
            TargetColor component = Components().FirstOrDefault();
            return component?.FirstColorData();
        }
    }

    public static class TargetColorNamer
    {
        /// <summary>A valid colour name has a visible character and no control characters.</summary>
        public static bool IsValidColorName(string name)
        {
            return !string.IsNullOrWhiteSpace(name) && !name.Any(char.IsControl);
        }
    }
}
