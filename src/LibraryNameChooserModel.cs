/*
 * Holds the data for the library-name chooser: the list of existing library names, a default name
 * supplied by the caller, and the name the user ends up choosing.
 */
using System.Collections.Generic;
using System.Linq;
using ATSIICore;
using ATSIICore.ColorLibrary;

namespace TargetLibrary
{
    public class LibraryNameChooserModel : ILibraryNameChooserModel
    {
        private readonly string _defaultLibraryName;
        private string _selectedLibraryName;
        private readonly ColorDataSource _colorDataSource;

        public LibraryNameChooserModel(ColorDataSource colorDataSource, string defaultLibraryName)
        {
            _defaultLibraryName = defaultLibraryName;
            _colorDataSource = colorDataSource;
        }

        public IList<string> GetTargetLibraryList()
        {
            var colorGroupNames = new List<string>();
            // Color groups flagged IsFromPantoneLive are left out, so they never appear among the
            // existing libraries.
            foreach (TemplateColorGroup group in _colorDataSource.ListColorGroups().Where(m => !m.IsFromPantoneLive))
            {
                colorGroupNames.Add(group.Name);
            }
            return colorGroupNames;
        }

        public string GetDefaultLibraryName()
        {
            return _defaultLibraryName;
        }

        public void SetSelectedLibraryName(string selectedLibraryName)
        {
            // Set by the presenter; a cancel stores an empty string here.
            _selectedLibraryName = selectedLibraryName;
        }

        public string GetSelectedLibraryName()
        {
            return _selectedLibraryName;
        }
    }
}
