using ATSIICore.Targets;

namespace TargetLibrary.Data
{
    /// <summary>
    /// Provides a wrapper around ATSIICore.Targets.Targets along with a group name.  
    /// This allows for an instance of this class to represent an entire library of 
    /// targets.  It is an immutable class.
    /// </summary>
    public class TargetGroup
    {
        private readonly string _groupName;
        private readonly Target[] _targets;
        
        /// <summary>
        /// The array is stored as given, not copied.
        /// </summary>
        public TargetGroup(string groupName, Target[] targets)
        {
            _groupName = groupName;
            _targets = targets;
        }
        
        public string GroupName
        {
            get { return _groupName; }
        }
       
        public Target[] Targets
        {
            get { return _targets; }
        }
    }
}
