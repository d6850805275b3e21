/*
 * Detects name clashes between imported targets and targets already stored in a library, and asks
 * the user whether to replace each one. An answer given with apply-to-all ticked is kept in
 * ResultForAll and returned for later clashes without showing the dialog. For that reason
 * Initialize must run at the start of each import to clear it.
 */
using System.Collections;
using ATSIICore.Targets;
using GenericGUI;
using System.Windows.Forms;

namespace TargetLibrary.Data
{
    public class ImportTargetDuplicateNameChecker : IImportTargetDuplicateNameChecker
    {
        private readonly ITargetDataSource _targetDataSource;
        private readonly Shower _shower;
        private bool _applyResultForAll;
        private DialogResult _resultForAll;

        public ImportTargetDuplicateNameChecker(ITargetDataSource targetDataSource, Shower shower)
        {
            _targetDataSource = targetDataSource;
            _shower = shower;
        }

        public bool ApplyResultForAll
        {
            get { return _applyResultForAll; }
            set { _applyResultForAll = value; }
        }

        public DialogResult ResultForAll
        {
            get { return _resultForAll; }
            set { _resultForAll = value; }
        }

        /// <summary>
        /// Clears any apply-to-all answer left over from a previous import.
        /// </summary>
        public void Initialize()
        {
            ApplyResultForAll = false;
            ResultForAll = DialogResult.Ignore;
        }

        /// <summary>
        /// Returns false when the library does not exist or lists no targets. Otherwise names are
        /// compared with exact, case-sensitive string equality.
        /// </summary>
        public bool DoesTargetAlreadyExist(string colorName, string targetLibraryName)
        {
            if (!DoesTargetLibraryExist(targetLibraryName))
                return false;
            ArrayList targetList = _targetDataSource.ListTargetNames(targetLibraryName);
            if (targetList == null || targetList.Count == 0)
                return false;
            foreach (string targetName in targetList)
            {
                if (colorName.Equals(targetName))
                    return true;
            }
            return false;
        }

        private bool DoesTargetLibraryExist(string importTargetLibrary)
        {
            ArrayList targetLibraries = _targetDataSource.ListTargetLibraryNames();
            if (targetLibraries == null || targetLibraries.Count == 0)
                return false;
            foreach (var targetLibrary in targetLibraries)
            {
                if (((string)targetLibrary).Equals(importTargetLibrary))
                    return true;
            }
            return false;
        }

        public DialogResult PromptToReplace(string colorName, string targetLibraryName)
        {
            if (ApplyResultForAll)
                return ResultForAll;

            // The dialog writes its apply-to-all checkbox straight into _applyResultForAll through
            // ref, which is why the flag is read again below.
            DialogResult result = _shower.PopupYesNoApplyToAllMessageBox(
                string.Format(ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("TargetInLibraryAlreadyExists"), colorName, targetLibraryName),
                ref _applyResultForAll);
            // Only an answer given with apply-to-all ticked is cached for later calls.
            if (ApplyResultForAll)
                ResultForAll = result;
            return result;
        }
    }
}
