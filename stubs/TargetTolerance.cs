// Stand-in for the maker's target-tolerance types (ATSIICore.TargetTolerance): one aim value with its action and
// control tolerances under one measurement condition, and the calculator of generated aim values.
using System;
using AlraLio.ColorEnumerations;

namespace ATSIICore.TargetTolerance
{
    /// <summary>An aim value (Target) with its action and control tolerances, for one measurement condition.</summary>
    public class TarTolData
    {
        public TarTolData()
            : this(0.0, 0.0, 0.0, DeviceMeasurementCondition.NotAssigned)
        {
        }

        public TarTolData(double actionTolerance, double controlTolerance, double target, DeviceMeasurementCondition measurementCondition)
        {
            ActionTolerance = actionTolerance;
            ControlTolerance = controlTolerance;
            Target = target;
            MeasurementCondition = measurementCondition;
        }

        public double ActionTolerance { get; set; }

        public double ControlTolerance { get; set; }

        public double Target { get; set; }

        /// <summary>The measurement condition this aim and its tolerances apply to.</summary>
        public DeviceMeasurementCondition MeasurementCondition { get; private set; }

        internal TarTolData Copy()
        {
            return new TarTolData(ActionTolerance, ControlTolerance, Target, MeasurementCondition);
        }
    }

    /// <summary>Computes the aim values that generated targets start with, rounded to a number of decimals.</summary>
    public class TarTolTargetCalculator
    {
        private readonly int _decimals;

        public TarTolTargetCalculator(int decimals)
        {
            _decimals = decimals;
        }

        /// <summary>
        /// The aim of a tint: the straight-line mix of the paper's and the solid's value by the tint's percentage,
        /// e.g. L* 100 paper and 50 solid give 75 at 50 %.
        /// </summary>
        internal double TintTarget(double paperValue, double solidValue, int tintPercent)
        {
            return Math.Round(paperValue + (solidValue - paperValue) * tintPercent / 100.0, _decimals);
        }
    }
}
