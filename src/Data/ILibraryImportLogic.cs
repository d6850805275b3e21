/*
 * Contract for one import file format: its extension and user texts, reading targets along with a
 * library name, and storing them.
 */
using System;
using System.Collections.Generic;
using ATSIICore.Targets;

namespace TargetLibrary.Data
{
	public interface ILibraryImportLogic
	{
		String SupportedExtension { get; }
		String PromptMessage { get; }
		String PromptTitle { get; }
		String ProgressMessage { get; }
		List<Target> ImportTargets(String fileName, out String libraryName, bool isG7Targets);
		void ValidateAndStoreTargets(String targetLibraryName, List<Target> targets);
	}
}
