/*
 * Drives a library import from file choice to storage. The reader is picked by file extension. The
 * user then confirms, or for CGATS says whether the file holds G7 targets, and a G7 license check
 * runs before the wait dialog starts. Inside the long task the reader produces targets, the user
 * names the library, ISO and G7 license limits are enforced, and a chooser picks the targets to
 * keep. The reader's own validation then stores them under the given name. An empty name or
 * closing the chooser without OK ends the import with nothing stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ATSIICore;
using ATSIICore.Targets;
using GenericGUI;
using TarTolEditor.View;

namespace TargetLibrary.Data
{
    public class TargetLibraryImporter : ITargetLibraryImporter
    {
        private readonly ILibraryImportLogic[] _importLogicList;
        private readonly ShowerWaitDialog _showerWaitDialog;
        private readonly IConfigurationSettings _configurationSettings;
        private readonly ITargetLibraryNamePrompter _targetLibraryNamePrompter;

        public TargetLibraryImporter(ILibraryImportLogic[] importLogicList, ShowerWaitDialog showerWaitDialog,
                                     IConfigurationSettings configurationSettings, ITargetLibraryNamePrompter targetLibraryNamePrompter)
        {
            _importLogicList = importLogicList;
            _showerWaitDialog = showerWaitDialog;
            _configurationSettings = configurationSettings;
            _targetLibraryNamePrompter = targetLibraryNamePrompter;
        }

        public virtual void ImportFile(string fileName, IValidLibraryNameDeterminer validLibraryNameDeterminer)
        {
            ILibraryImportLogic importLogic = GetImportLogicByExtension(fileName);

            // Only the CGATS reader asks whether the file holds G7 targets; the other readers ask
            // whether to continue, so for them a No ends the import.
            var answer = _showerWaitDialog.PopupYesNoMessageBox(importLogic.PromptMessage, importLogic.PromptTitle);
            // A CGATS file answered No gives false and the import carries on. A MIF file answered
            // Yes also gives false, because only the CGATS reader treats Yes as G7.
            var isG7Targets = answer && importLogic is CGATSTargetImporter;
            if (!answer && !(importLogic is CGATSTargetImporter))
                return;

            // Checked before the long task, so an unlicensed G7 import fails before the file is
            // read.
            if (isG7Targets && !_configurationSettings.IsG7Enabled())
                throw new ApplicationException(ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("The importing of G7 targets not supported with current license.  Please contact your vendor for licensing options."));

            _showerWaitDialog.ShowWaitDialog(new GenericLongTask(
                        delegate //Do
                        {
                            string libraryName;
                            var targetList = importLogic.ImportTargets(fileName, out libraryName, isG7Targets);

                            // A null or empty list fails here rather than opening an empty
                            // chooser.
                            if (targetList == null || targetList.Count == 0)
                                throw new ApplicationException(ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("No valid targets found in file."));

                            // The reader's suggested name, such as the first CxF group name, is
                            // offered as the default.
                            var userProvidedName = _targetLibraryNamePrompter.PromptForLibraryName(libraryName);

                            if (string.IsNullOrEmpty(userProvidedName))
                                return;

                            // Check to see if the license allows import of ISO and G7 files
                            FilterOutIsoAndG7TargetsForAUIOptions(targetList);

                            using (var selector = new FrmTargetChooser(targetList))
                            {
                                selector.LoadAvailableTargetsList();
                                if (selector.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                                    return;

                                targetList = selector.GetChosenTargets();
                            }

                            importLogic.ValidateAndStoreTargets(userProvidedName, targetList);
                        }),
                    null, importLogic.ProgressMessage);
        }

        /// <summary>
        /// Throws on the first target whose standard type the license forbids, which aborts the
        /// whole import; nothing is removed from the list.
        /// </summary>
        private void FilterOutIsoAndG7TargetsForAUIOptions(IEnumerable<Target> targets)
        {
            foreach (var target in targets)
            {
                if (target.TargetColor.StandardType == EStandardType.etOEM_ISO && !_configurationSettings.IsISOEnabled())
                    throw new ApplicationException(ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("The importing of ISO targets not supported with current license.  Please contact your vendor for licensing options."));

                if (target.TargetColor.StandardType == EStandardType.etOEM_G7 && !_configurationSettings.IsG7Enabled())
                    throw new ApplicationException(ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("The importing of G7 targets not supported with current license.  Please contact your vendor for licensing options."));
            }
        }


        /// <summary>
        /// Only the file name is lowercased, so matching relies on each SupportedExtension being
        /// lowercase: Colors.CXF becomes colors.cxf and matches .cxf. The first reader in array
        /// order that matches wins.
        /// </summary>
        private ILibraryImportLogic GetImportLogicByExtension(string fileName)
        {
            foreach (var importLogic in _importLogicList)
            {
                if (fileName.ToLower().EndsWith(importLogic.SupportedExtension))
                    return importLogic;
            }
            throw new ApplicationException("Unsupported file type specified.");
        }
    }
}
