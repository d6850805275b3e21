/*
 * Turns a requested target library name into a usable one.
 */
namespace TargetLibrary
{
	public interface IValidLibraryNameDeterminer
	{
		string GetValidLibraryName(string targetLibraryName);
	}
}
