// Stand-in for the maker's colour-maths library (AlraLio.ColorMath): status densities and CIELAB from a
// reflectance spectrum, and the choice of density response for a colour.
// Spectra are 31 reflectances in percent, 400 to 700 nm in 10 nm steps.
// Weightings (published tables, used as plain 10 nm sums; the instruments' own ISO 5-3 status filters are not
// rebuilt here):
// - CIELAB: CIE 1931 2-degree colour-matching functions and the CIE D50 relative spectral power distribution.
// - Visual density v: -log10 of the D50 luminance factor Y.
// - Broad-band statuses (A, T, E, EX, TXP, HiFi, Hexachrome): the CIE 1931 functions cut to three bands that do not
//   overlap: red filter (cyan density c) = x-bar from 580 nm, green filter (magenta density m) = y-bar from 500 to
//   570 nm, blue filter (yellow density y) = z-bar.
// - Narrow-band status I: the reflectance at 625 nm (red), 535 nm (green) and 430 nm (blue).
// - Spectral statuses (Spectral, Spectral_X): the highest density at a single wavelength within the red
//   (580-700 nm), green (480-580 nm) and blue (400-500 nm) bands.
using System;
using System.Linq;
using AlraLio.ColorEnumerations;
using AlraLio.ColorEnumerations.ColorStructs;
using ATSIICore.Targets;

namespace AlraLio.ColorMath
{
    /// <summary>The visual, cyan (red filter), magenta (green filter) and yellow (blue filter) densities of a colour.</summary>
    public class StatusDensities
    {
        public StatusDensities(double v, double c, double m, double y)
        {
            this.v = v;
            this.c = c;
            this.m = m;
            this.y = y;
        }

        public double v { get; }

        public double c { get; }

        public double m { get; }

        public double y { get; }
    }

    public static class ColorLib
    {
        private const int Bands = 31;

        /// <summary>The lowest reflectance fraction used, so that a black spectrum gives density 4.</summary>
        private const double MinReflectance = 1e-4;

        private static readonly double[] XBar =
        {
            0.01431, 0.04351, 0.13438, 0.28390, 0.34828, 0.33620, 0.29080, 0.19536, 0.09564, 0.03201, 0.00490,
            0.00930, 0.06327, 0.16550, 0.29040, 0.43345, 0.59450, 0.76210, 0.91630, 1.02630, 1.06220, 1.00260,
            0.85445, 0.64240, 0.44790, 0.28350, 0.16490, 0.08740, 0.04677, 0.02270, 0.01136
        };

        private static readonly double[] YBar =
        {
            0.000396, 0.00121, 0.0040, 0.0116, 0.0230, 0.0380, 0.0600, 0.09098, 0.13902, 0.20802, 0.3230,
            0.5030, 0.7100, 0.8620, 0.9540, 0.99495, 0.9950, 0.9520, 0.8700, 0.7570, 0.6310, 0.5030,
            0.3810, 0.2650, 0.1750, 0.1070, 0.0610, 0.0320, 0.0170, 0.00821, 0.004102
        };

        private static readonly double[] ZBar =
        {
            0.06785, 0.2074, 0.6456, 1.3856, 1.74706, 1.77211, 1.6692, 1.28764, 0.81295, 0.46518, 0.2720,
            0.1582, 0.07825, 0.04216, 0.0203, 0.00875, 0.0039, 0.0021, 0.00165, 0.0011, 0.0008, 0.00034,
            0.00019, 0.00005, 0.00002, 0, 0, 0, 0, 0, 0
        };

        private static readonly double[] D50 =
        {
            49.31, 56.51, 60.03, 57.82, 74.82, 87.25, 90.61, 91.37, 95.11, 91.96, 95.72,
            96.61, 97.13, 102.10, 100.75, 102.32, 100.00, 97.74, 98.92, 93.50, 97.69, 99.27,
            99.04, 95.72, 98.86, 95.67, 98.19, 103.00, 99.13, 87.38, 91.60
        };

        /// <summary>x-bar from 580 nm.</summary>
        private static readonly double[] RedFilter = XBar.Select((w, i) => i >= 18 ? w : 0.0).ToArray();

        /// <summary>y-bar from 500 to 570 nm.</summary>
        private static readonly double[] GreenFilter = YBar.Select((w, i) => i >= 10 && i <= 17 ? w : 0.0).ToArray();

        private static readonly double[] Luminance = YBar.Select((w, i) => w * D50[i]).ToArray();

        /// <summary>
        /// Status densities of a 31-band spectrum (percent). With paper reflectances, the densities are relative to
        /// the paper (the paper's own densities are subtracted); with null they are absolute.
        /// </summary>
        public static StatusDensities ReflToDensities(double[] refls, double[] paperRefls, EDensityStatus status)
        {
            StatusDensities sample = Densities(refls, status);
            if (paperRefls == null)
            {
                return sample;
            }
            StatusDensities paper = Densities(paperRefls, status);
            return new StatusDensities(sample.v - paper.v, sample.c - paper.c, sample.m - paper.m, sample.y - paper.y);
        }

        /// <summary>True when the array is a 31-band 400-700 nm spectrum that these functions accept.</summary>
        internal static bool IsSpectrum(double[] refls)
        {
            return refls != null && refls.Length == Bands;
        }

        /// <summary>CIELAB (D50, 2-degree observer) of a 31-band spectrum in percent.</summary>
        internal static CIELABCOORD ReflToLab(double[] refls)
        {
            CheckSpectrum(refls);
            double[] white = Enumerable.Repeat(100.0, Bands).ToArray();
            double k = 100.0 / Sum(Luminance, white);
            double x = Tristimulus(XBar, refls, k) / Tristimulus(XBar, white, k);
            double y = Tristimulus(YBar, refls, k) / 100.0;
            double z = Tristimulus(ZBar, refls, k) / Tristimulus(ZBar, white, k);
            return new CIELABCOORD(116.0 * F(y) - 16.0, 500.0 * (F(x) - F(y)), 200.0 * (F(y) - F(z)));
        }

        private static StatusDensities Densities(double[] refls, EDensityStatus status)
        {
            CheckSpectrum(refls);
            double v = Density(Sum(Luminance, refls) / Sum(Luminance, null));
            switch (status)
            {
                case EDensityStatus.DS_I:
                    return new StatusDensities(v, Density((refls[22] + refls[23]) / 200.0),
                        Density((refls[13] + refls[14]) / 200.0), Density(refls[3] / 100.0));
                case EDensityStatus.DS_Spectral:
                case EDensityStatus.DS_Spectral_X:
                    return new StatusDensities(v, PeakDensity(refls, 18, 30), PeakDensity(refls, 8, 18), PeakDensity(refls, 0, 10));
                default:
                    return new StatusDensities(v, Weighted(RedFilter, refls), Weighted(GreenFilter, refls), Weighted(ZBar, refls));
            }
        }

        private static void CheckSpectrum(double[] refls)
        {
            if (!IsSpectrum(refls))
            {
                throw new ArgumentException("A spectrum needs " + Bands + " reflectances from 400 to 700 nm.");
            }
        }

        private static double Weighted(double[] weights, double[] refls)
        {
            return Density(Sum(weights, refls) / Sum(weights, null));
        }

        /// <summary>The highest density at one wavelength between the two band indexes (inclusive).</summary>
        private static double PeakDensity(double[] refls, int first, int last)
        {
            double lowest = double.MaxValue;
            for (int i = first; i <= last; i++)
            {
                lowest = Math.Min(lowest, refls[i]);
            }
            return Density(lowest / 100.0);
        }

        /// <summary>The weighted sum of the reflectances (percent), or of the weights alone when refls is null.</summary>
        private static double Sum(double[] weights, double[] refls)
        {
            double sum = 0.0;
            for (int i = 0; i < Bands; i++)
            {
                sum += weights[i] * (refls == null ? 1.0 : refls[i] / 100.0);
            }
            return sum;
        }

        private static double Tristimulus(double[] cmf, double[] refls, double k)
        {
            double sum = 0.0;
            for (int i = 0; i < Bands; i++)
            {
                sum += D50[i] * cmf[i] * refls[i] / 100.0;
            }
            return k * sum;
        }

        private static double Density(double reflectance)
        {
            return -Math.Log10(Math.Max(reflectance, MinReflectance));
        }

        private static double F(double t)
        {
            const double delta = 6.0 / 29.0;
            return t > delta * delta * delta ? Math.Pow(t, 1.0 / 3.0) : t / (3.0 * delta * delta) + 4.0 / 29.0;
        }
    }

    public static class ColorLibIIIEx
    {
        /// <summary>Chroma C*ab above which a colour counts as chromatic.</summary>
        private const double ChromaticChroma = 10.0;

        /// <summary>Spread between the highest and lowest of c, m, y above which a colour counts as chromatic.</summary>
        private const double ChromaticDensitySpread = 0.2;

        /// <summary>
        /// StatusTStyle for a chromatic colour (read through its colour filter), StatusAStyle for a neutral one (read
        /// visually). The colour's Lab decides when it is known, otherwise its c, m, y densities; a colour with
        /// neither gives Undefined.
        /// </summary>
        public static EDensityResponse DetermineDensityResponse(ColorData colorData)
        {
            if (colorData.IsLabAvailable())
            {
                CIELABCOORD lab = colorData.GetLab();
                double chroma = Math.Sqrt(lab.a * lab.a + lab.b * lab.b);
                return chroma > ChromaticChroma ? EDensityResponse.StatusTStyle : EDensityResponse.StatusAStyle;
            }
            StatusDensities densities = colorData.GetDensities();
            if (densities == null)
            {
                return EDensityResponse.Undefined;
            }
            double highest = Math.Max(densities.c, Math.Max(densities.m, densities.y));
            double lowest = Math.Min(densities.c, Math.Min(densities.m, densities.y));
            return highest - lowest > ChromaticDensitySpread ? EDensityResponse.StatusTStyle : EDensityResponse.StatusAStyle;
        }
    }
}
