// Stand-in for the maker's INI-file settings library (AlraLio.Utility.IniFile) and the option files built
// on it (ATSIICore.ATS2IniFile, InstrumentOptions, PressToolOptionsFromIniFile): values live in a plain INI file.
using System;
using System.Collections.Generic;
using System.IO;
using AlraLio.ColorEnumerations;
using AlraLio.Utility.IniFile;

namespace AlraLio.Utility.IniFile
{
    /// <summary>Reads and writes one value of a named settings file.</summary>
    public interface IINIFileFactory
    {
        string ReadValue(string fileName, string section, string key);
        void WriteValue(string fileName, string section, string key, string value);
    }

    /// <summary>Settings files as "[section]" / "key=value" text files under a folder.</summary>
    public class INIFileFactory : IINIFileFactory
    {
        private readonly string _folder;

        public INIFileFactory(string folder)
        {
            _folder = folder;
        }

        public string ReadValue(string fileName, string section, string key)
        {
            string value;
            return Load(fileName).TryGetValue(section + "\n" + key, out value) ? value : null;
        }

        public void WriteValue(string fileName, string section, string key, string value)
        {
            var values = Load(fileName);
            values[section + "\n" + key] = value;
            Directory.CreateDirectory(_folder);
            using (var writer = new StreamWriter(Path.Combine(_folder, fileName)))
            {
                string current = null;
                foreach (var pair in values)
                {
                    string[] parts = pair.Key.Split('\n');
                    if (parts[0] != current)
                    {
                        writer.WriteLine("[" + parts[0] + "]");
                        current = parts[0];
                    }
                    writer.WriteLine(parts[1] + "=" + pair.Value);
                }
            }
        }

        private SortedDictionary<string, string> Load(string fileName)
        {
            var values = new SortedDictionary<string, string>(StringComparer.Ordinal);
            string path = Path.Combine(_folder, fileName);
            if (!File.Exists(path))
            {
                return values;
            }
            string section = string.Empty;
            foreach (string line in File.ReadAllLines(path))
            {
                string text = line.Trim();
                int equals = text.IndexOf('=');
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    section = text.Substring(1, text.Length - 2);
                }
                else if (equals > 0)
                {
                    values[section + "\n" + text.Substring(0, equals).Trim()] = text.Substring(equals + 1).Trim();
                }
            }
            return values;
        }
    }
}

namespace ATSIICore
{
    /// <summary>The application's own settings file.</summary>
    public class ATS2IniFile
    {
        private const string FILE = "ATS2.ini";
        private readonly IINIFileFactory _factory;

        public ATS2IniFile(IINIFileFactory factory)
        {
            _factory = factory;
        }

        /// <summary>The folder of the last imported file, or "" when none was remembered.</summary>
        public string GetImportFileDirectory()
        {
            return _factory.ReadValue(FILE, "Import", "Directory") ?? string.Empty;
        }

        /// <summary>Remembers the folder of the given file (or folder) for the next import.</summary>
        public void SetImportFileDirectory(string path)
        {
            string directory = Directory.Exists(path) ? path : Path.GetDirectoryName(path);
            _factory.WriteValue(FILE, "Import", "Directory", directory ?? string.Empty);
        }
    }

    /// <summary>The instrument's settings file.</summary>
    public class InstrumentOptions
    {
        public InstrumentOptions(IINIFileFactory factory)
        {
        }
    }

    public interface IMeasurementOptions
    {
        DeviceMeasurementCondition GetSystemColorimetricMeasurementCondition();
    }

    /// <summary>Measurement options of the press tool, read from its settings file (M0 when unset).</summary>
    public class PressToolOptionsFromIniFile : IMeasurementOptions
    {
        private readonly IINIFileFactory _factory;

        public PressToolOptionsFromIniFile(IINIFileFactory factory)
        {
            _factory = factory;
        }

        public DeviceMeasurementCondition GetSystemColorimetricMeasurementCondition()
        {
            DeviceMeasurementCondition condition;
            string value = _factory.ReadValue("PressTool.ini", "Measurement", "ColorimetricMeasurementCondition");
            return Enum.TryParse(value, out condition) ? condition : DeviceMeasurementCondition.M0;
        }
    }
}
