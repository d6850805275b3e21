/*
 * Lazily created single instance of the target-library string bundle, which looks strings up in
 * the resource set named by RESX_LOCATION.
 */
using AlraLio.Localization;

namespace TargetLibrary
{
    public class ResourceBundleTargetLibrary : ResourceBundle
    {
        private static ResourceBundleTargetLibrary m_resourceBundle;
        private const string RESX_LOCATION = "TargetLibrary.TargetLibraryStrings";
        
        private ResourceBundleTargetLibrary()
        {
        }

        internal static ResourceBundle GetResourceBundleTargetLibrary()
        {
            // The instance is created on the first request and reused for every later call.
            if( m_resourceBundle == null )
            {
                m_resourceBundle = new ResourceBundleTargetLibrary();
            } 
            return m_resourceBundle;
        }
        
        protected override string GetResXStringLocation()
        {
            return RESX_LOCATION;
        }
    }
}
