/*
 * Contract that takes a file name and a name-determiner collaborator and returns nothing.
 */
namespace TargetLibrary.Data
{
    public interface ITargetLibraryImporter
    {
        void ImportFile(string fileName, IValidLibraryNameDeterminer validLibraryNameDeterminer);
    }
}
