/*
 * Contract that takes a library name and a list of targets and returns nothing.
 */
using System.Collections.Generic;
using ATSIICore.Targets;

namespace TargetLibrary.Data
{
    public interface IMifAndCxfTargetValidator
    {
        void ValidateAndStoreMifOrCxfTargets(string targetLibraryName, List<Target> targets);
    }
}
