// Stand-in for the maker's small language helpers used by the target import (ATSIICore.Utility).
using System.Linq;

namespace ATSIICore.Utility
{
    public static class InExtension
    {
        /// <summary>True when the value equals one of the given values.</summary>
        public static bool In<T>(this T value, params T[] values)
        {
            return values.Contains(value);
        }
    }
}
