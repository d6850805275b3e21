/*
 * Contract that maps an initial library name string to a returned name string.
 */
namespace TargetLibrary.Data
{
    public interface ITargetLibraryNamePrompter
    {
        string PromptForLibraryName(string initialLibraryName);
    }
}
