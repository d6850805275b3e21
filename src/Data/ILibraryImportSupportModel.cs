/*
 * Checks color names and stores single targets for library importers.
 */
using ATSIICore.Targets;
using ATSIICore;

namespace TargetLibrary.Data
{
    public interface ILibraryImportSupportModel
    {
        bool IsInvalidColorName(string name);
        void StoreTarget(Target target);
    }
}
