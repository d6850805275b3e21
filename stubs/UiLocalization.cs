// Stand-in for the maker's localization library (AlraLio.Localization): a bundle of strings read from the
// embedded .resources that the derived class names, in the derived class's assembly.
using System.Resources;

namespace AlraLio.Localization
{
    public abstract class ResourceBundle
    {
        private ResourceManager _resourceManager;

        /// <summary>The base name of the embedded resources, e.g. "TargetLibrary.TargetLibraryStrings".</summary>
        protected abstract string GetResXStringLocation();

        /// <summary>The string stored under the key; the key itself when there is none.</summary>
        public string GetString(string key)
        {
            if (_resourceManager == null)
            {
                _resourceManager = new ResourceManager(GetResXStringLocation(), GetType().Assembly);
            }
            return _resourceManager.GetString(key) ?? key;
        }
    }
}
