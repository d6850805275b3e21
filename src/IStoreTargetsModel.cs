/*
 * Contract that validates a list of targets and stores them under one library name.
 */
#region Using Directives
using System.Collections.Generic;
using ATSIICore.Targets;
#endregion

namespace TargetLibrary
{
	#region IStoreTargetsModel Interface
	public interface IStoreTargetsModel
	{
		#region Methods
		void ValidateAndStoreTargets(List<Target> targets, string libraryName);
		
		#endregion // Methods
	}
	#endregion // IStoreTargetsModel Interface
}
