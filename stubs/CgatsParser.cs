// Stand-in for the maker's CGATS reader of its colour-certification tools (ATSIICore.Editors.ColorCertCGATSParser).
// Reads a CGATS.17 text file: keywords with (optionally quoted) values, '#' comments, one or more
// BEGIN_DATA_FORMAT/END_DATA_FORMAT field lists each followed by BEGIN_DATA/END_DATA rows. Fields used:
// CMYK_C, CMYK_M, CMYK_Y, CMYK_K (tint percents), LAB_L, LAB_A, LAB_B and, when present, SPECTRAL_NMxxx or
// SPECTRAL_xxx reflectances (only 400..700 nm in 10 nm steps are kept; values are taken as fractions and turned
// into percent unless some value in the file exceeds 2, in which case they already are percent).
// MEASUREMENT_CONDITION gives M0, M1 or M3; a file without it is taken as M0.
// The inks are the CMYK_ fields present, in C, M, Y, K order, numbered from 1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using AlraLio.ColorEnumerations;
using AlraLio.ColorEnumerations.ColorStructs;
using AlraLio.Utility.Cxf;

namespace ATSIICore.Editors
{
    /// <summary>One measured patch: the inks printed (1-based numbers), their tints and the Lab measured.</summary>
    public class CgatsPatch
    {
        public int[] PrintingUnits { get; internal set; }
        public double[] TintPercents { get; internal set; }
        public CIELABCOORD Lab { get; internal set; }
        internal double[] Refls { get; set; }
    }

    public class ColorCertCGATSParser
    {
        private static readonly string[] InkNames = { "C", "M", "Y", "K" };
        private readonly List<string> _inks = new List<string>();
        private readonly List<CgatsPatch> _patches = new List<CgatsPatch>();
        private readonly DeviceMeasurementCondition _measurementCondition = DeviceMeasurementCondition.M0;

        public ColorCertCGATSParser(string file)
        {
            var tokens = Tokenize(File.ReadAllText(file));
            var rows = new List<Dictionary<string, string>>();
            var fields = new List<string>();
            for (int i = 0; i < tokens.Count; i++)
            {
                if (tokens[i].Quoted)
                {
                    continue;
                }
                switch (tokens[i].Text)
                {
                    case "MEASUREMENT_CONDITION":
                        _measurementCondition = ParseMeasurementCondition(tokens[++i].Text);
                        break;
                    case "BEGIN_DATA_FORMAT":
                        fields = new List<string>();
                        while (tokens[++i].Text != "END_DATA_FORMAT")
                        {
                            fields.Add(tokens[i].Text);
                        }
                        break;
                    case "BEGIN_DATA":
                        var values = new List<string>();
                        while (tokens[++i].Quoted || tokens[i].Text != "END_DATA")
                        {
                            values.Add(tokens[i].Text);
                        }
                        for (int v = 0; v + fields.Count <= values.Count; v += fields.Count)
                        {
                            rows.Add(fields.Select((f, n) => new { f, n }).ToDictionary(x => x.f, x => values[v + x.n]));
                        }
                        break;
                }
            }
            if (rows.Count == 0 || !rows[0].ContainsKey("LAB_L"))
            {
                throw new ApplicationException("The CGATS file holds no data with LAB_L, LAB_A and LAB_B.");
            }
            _inks.AddRange(InkNames.Where(n => rows[0].ContainsKey("CMYK_" + n)));
            ReadPatches(rows);
        }

        public DeviceMeasurementCondition GetMeasurementCondition()
        {
            return _measurementCondition;
        }

        public bool HasSubstrate()
        {
            return Substrate() != null;
        }

        /// <summary>The paper's Lab (all zeros when the file has no unprinted patch).</summary>
        public CIELABCOORD GetSubstrateLab()
        {
            var substrate = Substrate();
            return substrate == null ? new CIELABCOORD() : substrate.Lab;
        }

        public double[] GetSubstrateRefls()
        {
            return Substrate()?.Refls;
        }

        public string GetInkName(int inkIndex)
        {
            return inkIndex < _inks.Count ? _inks[inkIndex] : null;
        }

        public CIELABCOORD GetInkLab(int inkIndex)
        {
            return Solid(inkIndex).Lab;
        }

        public double[] GetInkRefls(int inkIndex)
        {
            return Solid(inkIndex).Refls;
        }

        public IEnumerable<CgatsPatch> GetPatches()
        {
            return _patches;
        }

        private CgatsPatch Substrate()
        {
            return _patches.FirstOrDefault(p => p.PrintingUnits.Length == 0);
        }

        private CgatsPatch Solid(int inkIndex)
        {
            var solid = _patches.FirstOrDefault(p => p.PrintingUnits.Length == 1 && p.PrintingUnits[0] == inkIndex + 1 && p.TintPercents[0] == 100);
            if (solid == null)
            {
                throw new ApplicationException("The CGATS file has no solid patch of ink " + GetInkName(inkIndex) + ".");
            }
            return solid;
        }

        private void ReadPatches(List<Dictionary<string, string>> rows)
        {
            var spectralFields = new string[31];
            foreach (string field in rows[0].Keys.Where(f => f.StartsWith("SPECTRAL_")))
            {
                int nm = int.Parse(new string(field.Where(char.IsDigit).ToArray()), CultureInfo.InvariantCulture);
                if (nm >= 400 && nm <= 700 && nm % 10 == 0)
                {
                    spectralFields[(nm - 400) / 10] = field;
                }
            }
            bool hasSpectra = spectralFields.All(f => f != null);
            double scale = hasSpectra && rows.Any(r => spectralFields.Any(f => Number(r[f]) > 2)) ? 1 : 100;
            foreach (var row in rows)
            {
                var units = new List<int>();
                var tints = new List<double>();
                for (int ink = 0; ink < _inks.Count; ink++)
                {
                    double tint = Number(row["CMYK_" + _inks[ink]]);
                    if (tint != 0)
                    {
                        units.Add(ink + 1);
                        tints.Add(tint);
                    }
                }
                _patches.Add(new CgatsPatch
                {
                    PrintingUnits = units.ToArray(),
                    TintPercents = tints.ToArray(),
                    Lab = new CIELABCOORD(Number(row["LAB_L"]), Number(row["LAB_A"]), Number(row["LAB_B"])),
                    Refls = hasSpectra ? spectralFields.Select(f => Number(row[f]) * scale).ToArray() : null
                });
            }
        }

        private static DeviceMeasurementCondition ParseMeasurementCondition(string text)
        {
            DeviceMeasurementCondition condition = CxfXml.MeasurementCondition(text.Trim().ToUpperInvariant());
            if (condition == DeviceMeasurementCondition.NotAssigned)
                throw new ApplicationException("Unsupported measurement condition in the CGATS file: " + text);
            return condition;
        }

        private static double Number(string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private struct Token
        {
            public string Text;
            public bool Quoted;
        }

        /// <summary>Splits the text at white space, keeping "quoted strings" whole and dropping # comments.</summary>
        private static List<Token> Tokenize(string text)
        {
            var tokens = new List<Token>();
            var current = new StringBuilder();
            bool quoted = false, inQuotes = false, inComment = false;
            foreach (char c in text + "\n")
            {
                if (inComment)
                {
                    inComment = c != '\n' && c != '\r';
                }
                else if (inQuotes)
                {
                    if (c == '"')
                    {
                        inQuotes = false;
                    }
                    else
                    {
                        current.Append(c);
                    }
                }
                else if (c == '"')
                {
                    inQuotes = quoted = true;
                }
                else if (c == '#' || char.IsWhiteSpace(c))
                {
                    if (current.Length > 0 || quoted)
                    {
                        tokens.Add(new Token { Text = current.ToString(), Quoted = quoted });
                    }
                    current.Clear();
                    quoted = false;
                    inComment = c == '#';
                }
                else
                {
                    current.Append(c);
                }
            }
            return tokens;
        }
    }
}
