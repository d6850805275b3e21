// Test stand-in from the maker's INI-file settings library (AlraLio.Utility.IniFile): settings files
// kept in memory, starting empty, so tests neither read nor write the disk.
using System.Collections.Generic;

namespace AlraLio.Utility.IniFile
{
    public class TestingINIFileFactory : IINIFileFactory
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        /// <summary>The stored value, or null when none was written.</summary>
        public string ReadValue(string fileName, string section, string key)
        {
            string value;
            return _values.TryGetValue(fileName + "\n" + section + "\n" + key, out value) ? value : null;
        }

        public void WriteValue(string fileName, string section, string key, string value)
        {
            _values[fileName + "\n" + section + "\n" + key] = value;
        }
    }
}
