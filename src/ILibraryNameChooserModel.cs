/*
 * Supplies the existing target library names and a default name, and takes the library name the
 * user selected.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using ATSIICore;
using ATSIICore.Data;
#endregion

namespace TargetLibrary
{
	#region ILibraryNameChooserModel Interface
	
    public interface ILibraryNameChooserModel
	{
		#region Methods
		IList<String> GetTargetLibraryList();
		string GetDefaultLibraryName();
		void SetSelectedLibraryName(string selectedLibraryName);

		#endregion // Methods
	}
	#endregion // ILibraryNameChooserModel Interface
}
