/*
 * Contract that turns a file name into an array of Target objects.
 */
namespace TargetLibrary.Import
{
    using ATSIICore.Targets;
    public interface ICxf3ExactManagerImport
    {
        Target[] BuildTargetLibrary(string filename);
    }
}
