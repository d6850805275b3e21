/*
 * Finds whether a color name already exists in a library, and asks whether to replace it.
 */
using System.Windows.Forms;

namespace TargetLibrary.Data
{
    public interface IImportTargetDuplicateNameChecker
    {
        void Initialize();

        bool DoesTargetAlreadyExist(string colorName, string targetLibraryName);

        DialogResult PromptToReplace(string colorName, string targetLibraryName);
    }
}
