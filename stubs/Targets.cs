// Stand-in for the maker's target model (ATSIICore.Targets): a target holds, for its target colour, the aim values
// and tolerances (TarTolData) of each attribute, one per measurement condition; ink targets hold them for the solid
// and for each tint percentage. Also the interface of the target store and the legacy .ttl record type.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AlraLio.ColorEnumerations;
using ATSIICore.TargetTolerance;

namespace ATSIICore.Targets
{
    /// <summary>The store of targets, grouped in target libraries.</summary>
    public interface ITargetDataSource
    {
        ArrayList ListTargetNames(string targetLibraryName);

        ArrayList ListTargetLibraryNames();

        Target LoadTarget(string targetName, string targetLibraryName);

        void StoreTarget(Target target);
    }

    /// <summary>
    /// A target: its colour and, per colour, attribute and tint (-1 for the solid), the list of aims and tolerances,
    /// one TarTolData per measurement condition.
    /// </summary>
    public class Target
    {
        private const int Solid = -1;

        private readonly TargetColor _targetColor;
        private readonly List<TarTolList> _tarTols = new List<TarTolList>();

        protected Target()
        {
        }

        internal Target(TargetColor targetColor)
        {
            _targetColor = targetColor;
        }

        public virtual TargetColor TargetColor
        {
            get { return _targetColor; }
        }

        /// <summary>
        /// COMPOSITE for a colour without colour data of its own (an overprint or gray balance made of other
        /// colours); otherwise CHARACTERIZED for targets of a characterization standard (ISO, G7), TEMPLATE for the rest.
        /// </summary>
        public ETargetType TargetType
        {
            get
            {
                if (TargetColor.ColorDataList.Count == 0)
                {
                    return ETargetType.COMPOSITE;
                }
                return TargetColor.StandardType == EStandardType.StandardSpectral ? ETargetType.TEMPLATE : ETargetType.CHARACTERIZED;
            }
        }

        /// <summary>The target colour followed by the colours it is made of.</summary>
        public IEnumerable<TargetColor> GetTargetColors()
        {
            TargetColor color = TargetColor;
            return new[] { color }.Concat(color.Components());
        }

        /// <summary>The aim and tolerances of an attribute of the colour's solid, or null when there are none.</summary>
        public TarTolData GetTarTolData(TargetColor targetColor, EAttributeType attribute, DeviceMeasurementCondition measurementCondition)
        {
            return Find(targetColor, attribute, Solid, measurementCondition);
        }

        /// <summary>Replaces the entry for the measurement condition (adds it when there is none).</summary>
        public void SetTarTolData(TargetColor targetColor, EAttributeType attribute, DeviceMeasurementCondition measurementCondition,
            TarTolData tarTolData)
        {
            Set(targetColor, attribute, Solid, measurementCondition, tarTolData);
        }

        /// <summary>Every list of aims and tolerances the target holds.</summary>
        internal IEnumerable<TarTolList> TarTolLists
        {
            get { return _tarTols; }
        }

        /// <summary>The live list for the colour, attribute and tint (-1 for the solid), created empty when missing.</summary>
        internal List<TarTolData> GetTarTols(TargetColor targetColor, EAttributeType attribute, int tintPercent)
        {
            TarTolList entry = _tarTols.FirstOrDefault(t => t.Matches(targetColor, attribute, tintPercent));
            if (entry == null)
            {
                entry = new TarTolList(targetColor, attribute, tintPercent);
                _tarTols.Add(entry);
            }
            return entry.TarTols;
        }

        /// <summary>Replaces the whole list for the colour, attribute and tint (-1 for the solid).</summary>
        internal void SetTarTols(TargetColor targetColor, EAttributeType attribute, int tintPercent, List<TarTolData> tarTols)
        {
            _tarTols.RemoveAll(t => t.Matches(targetColor, attribute, tintPercent));
            _tarTols.Add(new TarTolList(targetColor, attribute, tintPercent, tarTols));
        }

        protected TarTolData Find(TargetColor targetColor, EAttributeType attribute, int tintPercent, DeviceMeasurementCondition measurementCondition)
        {
            TarTolList entry = _tarTols.FirstOrDefault(t => t.Matches(targetColor, attribute, tintPercent));
            return entry?.TarTols.FirstOrDefault(t => t.MeasurementCondition == measurementCondition);
        }

        protected void Set(TargetColor targetColor, EAttributeType attribute, int tintPercent, DeviceMeasurementCondition measurementCondition,
            TarTolData tarTolData)
        {
            List<TarTolData> tarTols = GetTarTols(targetColor, attribute, tintPercent);
            tarTols.RemoveAll(t => t.MeasurementCondition == measurementCondition);
            tarTols.Add(tarTolData);
        }

        protected bool Has(EAttributeType attribute, int tintPercent, DeviceMeasurementCondition measurementCondition)
        {
            return Find(TargetColor, attribute, tintPercent, measurementCondition) != null;
        }

        protected TarTolData Get(EAttributeType attribute, DeviceMeasurementCondition measurementCondition)
        {
            return Find(TargetColor, attribute, Solid, measurementCondition);
        }

        /// <summary>The aims and tolerances of one attribute of one colour at one tint (-1 for the solid).</summary>
        internal class TarTolList
        {
            public TarTolList(TargetColor color, EAttributeType attribute, int tintPercent, List<TarTolData> tarTols = null)
            {
                Color = color;
                Attribute = attribute;
                TintPercent = tintPercent;
                TarTols = tarTols ?? new List<TarTolData>();
            }

            public TargetColor Color { get; }

            public EAttributeType Attribute { get; }

            public int TintPercent { get; }

            public List<TarTolData> TarTols { get; }

            public bool Matches(TargetColor color, EAttributeType attribute, int tintPercent)
            {
                return ReferenceEquals(Color, color) && Attribute == attribute && TintPercent == tintPercent;
            }
        }
    }

    /// <summary>The target of a solid ink, with its tints.</summary>
    public class TargetInk : Target
    {
        protected TargetInk()
        {
        }

        internal TargetInk(TargetColor targetColor)
            : base(targetColor)
        {
        }

        /// <summary>The tint percentages the target has aims for, in ascending order.</summary>
        public IEnumerable<int> TintPercentages
        {
            get { return TarTolLists.Where(t => t.TintPercent >= 0).Select(t => t.TintPercent).Distinct().OrderBy(t => t).ToList(); }
        }

        public bool HasSolidTarTol(EAttributeType attribute, DeviceMeasurementCondition measurementCondition)
        {
            return Has(attribute, -1, measurementCondition);
        }

        public TarTolData GetSolidTarTol(EAttributeType attribute, DeviceMeasurementCondition measurementCondition)
        {
            return Get(attribute, measurementCondition);
        }

        public bool HasTintTarTol(int tintPercent, EAttributeType attribute, DeviceMeasurementCondition measurementCondition)
        {
            return Has(attribute, tintPercent, measurementCondition);
        }

        public TarTolData GetTintTarTol(int tintPercent, EAttributeType attribute, DeviceMeasurementCondition measurementCondition)
        {
            return Find(TargetColor, attribute, tintPercent, measurementCondition);
        }

        public void SetTintTarTol(int tintPercent, EAttributeType attribute, DeviceMeasurementCondition measurementCondition, TarTolData tarTolData)
        {
            Set(TargetColor, attribute, tintPercent, measurementCondition, tarTolData);
        }

        public void SetTintLTarTol(int tintPercent, List<TarTolData> tarTols)
        {
            SetTarTols(TargetColor, EAttributeType.Lstar, tintPercent, tarTols);
        }

        public void SetTintATarTol(int tintPercent, List<TarTolData> tarTols)
        {
            SetTarTols(TargetColor, EAttributeType.Astar, tintPercent, tarTols);
        }

        public void SetTintBTarTol(int tintPercent, List<TarTolData> tarTols)
        {
            SetTarTols(TargetColor, EAttributeType.Bstar, tintPercent, tarTols);
        }

        public void SetTintNeutralDensityTarTol(int tintPercent, List<TarTolData> tarTols)
        {
            SetTarTols(TargetColor, EAttributeType.NeutralDensity, tintPercent, tarTols);
        }
    }

    /// <summary>The target of the paper (substrate).</summary>
    public class TargetPaper : Target
    {
        protected TargetPaper()
        {
        }

        internal TargetPaper(TargetColor targetColor)
            : base(targetColor)
        {
        }

        public bool HasPaperTarTol(EAttributeType attribute, DeviceMeasurementCondition measurementCondition)
        {
            return Has(attribute, -1, measurementCondition);
        }

        public TarTolData GetPaperLTarTol(DeviceMeasurementCondition measurementCondition)
        {
            return Get(EAttributeType.Lstar, measurementCondition);
        }

        public TarTolData GetPaperATarTol(DeviceMeasurementCondition measurementCondition)
        {
            return Get(EAttributeType.Astar, measurementCondition);
        }

        public TarTolData GetPaperBTarTol(DeviceMeasurementCondition measurementCondition)
        {
            return Get(EAttributeType.Bstar, measurementCondition);
        }
    }

    /// <summary>The target of a two-ink solid overprint.</summary>
    public class TargetOverprint : Target
    {
        protected TargetOverprint()
        {
        }

        internal TargetOverprint(TargetColor targetColor)
            : base(targetColor)
        {
        }

        public bool HasOverprintTarTol(EAttributeType attribute, DeviceMeasurementCondition measurementCondition)
        {
            return Has(attribute, -1, measurementCondition);
        }

        public TarTolData GetOverprintLTarTol(DeviceMeasurementCondition measurementCondition)
        {
            return Get(EAttributeType.Lstar, measurementCondition);
        }

        public TarTolData GetOverprintATarTol(DeviceMeasurementCondition measurementCondition)
        {
            return Get(EAttributeType.Astar, measurementCondition);
        }

        public TarTolData GetOverprintBTarTol(DeviceMeasurementCondition measurementCondition)
        {
            return Get(EAttributeType.Bstar, measurementCondition);
        }
    }

    /// <summary>The target of a three-ink solid overprint.</summary>
    public class Target3ColorOverprint : Target
    {
        protected Target3ColorOverprint()
        {
        }

        internal Target3ColorOverprint(TargetColor targetColor)
            : base(targetColor)
        {
        }

        public TarTolData GetThreeColorOverprintLTarTol(DeviceMeasurementCondition measurementCondition)
        {
            return Get(EAttributeType.Lstar, measurementCondition);
        }

        public TarTolData GetThreeColorOverprintATarTol(DeviceMeasurementCondition measurementCondition)
        {
            return Get(EAttributeType.Astar, measurementCondition);
        }

        public TarTolData GetThreeColorOverprintBTarTol(DeviceMeasurementCondition measurementCondition)
        {
            return Get(EAttributeType.Bstar, measurementCondition);
        }
    }

    /// <summary>The target of a three-ink gray balance patch.</summary>
    public class TargetGrayBalance : Target
    {
        protected TargetGrayBalance()
        {
        }

        internal TargetGrayBalance(TargetColor targetColor)
            : base(targetColor)
        {
        }

        /// <summary>The live list of neutral-density aims, one per measurement condition.</summary>
        public List<TarTolData> GrayBalanceNeutralDensityTarTol
        {
            get { return GetTarTols(TargetColor, EAttributeType.NeutralDensity, -1); }
            set { SetTarTols(TargetColor, EAttributeType.NeutralDensity, -1, value); }
        }

        public bool HasGrayBalanceTarTol(EAttributeType attribute, DeviceMeasurementCondition measurementCondition)
        {
            return Has(attribute, -1, measurementCondition);
        }

        public TarTolData GetGrayBalanceLTarTol(DeviceMeasurementCondition measurementCondition)
        {
            return Get(EAttributeType.Lstar, measurementCondition);
        }

        public TarTolData GetGrayBalanceATarTol(DeviceMeasurementCondition measurementCondition)
        {
            return Get(EAttributeType.Astar, measurementCondition);
        }

        public TarTolData GetGrayBalanceBTarTol(DeviceMeasurementCondition measurementCondition)
        {
            return Get(EAttributeType.Bstar, measurementCondition);
        }

        public TarTolData GetGrayBalanceNeutralDensityTarTol(DeviceMeasurementCondition measurementCondition)
        {
            return Get(EAttributeType.NeutralDensity, measurementCondition);
        }
    }
}

namespace ATSIICore.LegacyImport
{
    /// <summary>
    /// A target as recorded in the legacy target library (.ttl) layout; the second type of ITargetSerializer. The
    /// .ttl reader and writer work on ATSIICore.Targets.Target directly, so this record carries nothing itself.
    /// </summary>
    public class Target
    {
    }
}
