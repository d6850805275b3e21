/*
 * Contract for duplicating a target library: a default name, name validity and uniqueness checks,
 * options that include XRGA conversion, and creating the copy.
 */
#region Using Directives
using ATSIICore;
using ATSIICore.Data;
#endregion

namespace TargetLibrary
{
	#region IDuplicateTargetLibraryModel Interface
	public interface IDuplicateTargetLibraryModel
	{
		#region Methods

		string GetDefaultDuplicateLibraryName();
		bool IsLibraryNameValid(string newLibraryName);
		bool IsLibraryNameUnique(string newLibraryName);
		void SetDuplicateLibraryOptions(string newLibraryName, bool convertToXRGA);
		void CreateDuplicateLibrary();
		#endregion // Methods
	}
	#endregion // IDuplicateTargetLibraryModel Interface
}
