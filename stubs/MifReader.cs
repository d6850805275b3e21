// Stand-in for the maker's .mif measurement-file reader (AlraLio.Utility.Mif).
// Layout read (plain tab-delimited text, one item per line; blank lines and lines starting with '#' are skipped):
//   CUSTOMER<TAB><customer name, used as the library name>          (first item of the file)
//   <standard name><TAB><calibration standard><TAB><31 reflectances>  (one line per measured standard)
// The calibration standard is an ECalSpaceType name (Lab, XRGA, CGATS5OnLab, EXTERNAL_DEVICE, any case); any other
// text means unknown. The reflectances are percent values at 400, 410, ... 700 nm, with '.' as decimal separator.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using AlraLio.ColorEnumerations;

namespace AlraLio.Utility.Mif
{
    public static class CalStandardTypes
    {
        public const ECalSpaceType cstUnknown = ECalSpaceType.UNKNOWN;
    }

    /// <summary>One measured standard of a .mif file.</summary>
    public class MifRecord
    {
        private readonly string _standardName;
        private readonly double[] _measurement;

        internal MifRecord(string standardName, ECalSpaceType calSpaceType, double[] measurement)
        {
            _standardName = standardName;
            CalSpaceType = calSpaceType;
            _measurement = measurement;
        }

        public ECalSpaceType CalSpaceType { get; set; }

        public string GetStandardName()
        {
            return _standardName;
        }

        /// <summary>The 31 reflectances (percent, 400..700 nm in 10 nm steps).</summary>
        public double[] GetMeasurement()
        {
            return _measurement;
        }
    }

    public class MifTextReaderParser
    {
        private const int ReflectanceCount = 31;
        private readonly TextReader _reader;
        private string _customer;
        private int _lineNumber;

        public MifTextReaderParser(TextReader reader)
        {
            _reader = reader;
        }

        /// <summary>Reads the CUSTOMER header.</summary>
        public void Initialize()
        {
            string[] fields = NextFields();
            if (fields == null || fields[0] != "CUSTOMER" || fields.Length < 2)
            {
                throw new ApplicationException("Invalid .mif file: the first line must be CUSTOMER<tab><name>.");
            }
            _customer = fields[1].Trim();
        }

        public string GetCustomerComp()
        {
            return _customer;
        }

        /// <summary>The next standard of the file, or null at its end.</summary>
        public MifRecord GetNextRecord()
        {
            string[] fields = NextFields();
            if (fields == null)
            {
                return null;
            }
            if (fields.Length != 2 + ReflectanceCount)
            {
                throw new ApplicationException(string.Format(
                    "Invalid .mif file: line {0} needs a name, a calibration standard and {1} reflectances.", _lineNumber, ReflectanceCount));
            }
            string standard = fields[1].Trim();
            string known = Enum.GetNames(typeof(ECalSpaceType)).FirstOrDefault(
                n => n != ECalSpaceType.UNKNOWN.ToString() && string.Equals(n, standard, StringComparison.OrdinalIgnoreCase));
            ECalSpaceType calSpaceType = known == null ? CalStandardTypes.cstUnknown : (ECalSpaceType)Enum.Parse(typeof(ECalSpaceType), known);
            double[] refls = fields.Skip(2).Select(f => double.Parse(f, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
            return new MifRecord(fields[0].Trim(), calSpaceType, refls);
        }

        private string[] NextFields()
        {
            string line;
            while ((line = _reader.ReadLine()) != null)
            {
                _lineNumber++;
                if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
                {
                    return line.TrimEnd().Split('\t');
                }
            }
            return null;
        }
    }
}
