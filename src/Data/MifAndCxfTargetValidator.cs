/*
 * Checks imported MIF or CxF targets and stores those the user accepts. All colour names are
 * checked first, so one invalid name aborts the import before any target is stored. Only then is
 * each target tagged with the library name, offered a calibration-standard conversion and checked
 * for a name clash. Both helpers are reset through Initialize at the start of each call, clearing
 * answers kept from an earlier import.
 */
using System;
using System.Collections.Generic;
using ATSIICore;
using ATSIICore.Data;
using ATSIICore.Targets;
using System.Windows.Forms;

namespace TargetLibrary.Data
{
    public class MifAndCxfTargetValidator : IMifAndCxfTargetValidator
    {
        private readonly ILibraryImportSupportModel _libraryImportSupportModel;
        private readonly TargetImportLogic _targetImportLogic;
        private readonly IImportTargetColorDataConverter _targetColorDataConverter;
        private readonly IImportTargetDuplicateNameChecker _targetDuplicateNameChecker;

        public MifAndCxfTargetValidator(ILibraryImportSupportModel libraryImportSupportModel, TargetImportLogic targetImportLogic,
                                        IImportTargetColorDataConverter targetColorDataConverter, IImportTargetDuplicateNameChecker targetDuplicateNameChecker)
        {
            _libraryImportSupportModel = libraryImportSupportModel;
            _targetImportLogic = targetImportLogic;
            _targetColorDataConverter = targetColorDataConverter;
            _targetDuplicateNameChecker = targetDuplicateNameChecker;
        }

        public virtual void ValidateAndStoreMifOrCxfTargets(string targetLibraryName, List<Target> targets)
        {
            _targetColorDataConverter.Initialize();
            _targetDuplicateNameChecker.Initialize();
            foreach (var newTarget in targets)
            {
                string colorName = newTarget.TargetColor.ColorName;
                if (_libraryImportSupportModel.IsInvalidColorName(colorName))
                    throw new ApplicationException(String.Format(ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("Invalid import file.  Error on target name [{0}]"), colorName));
            }
            foreach (var newTarget in targets)
            {
                _targetImportLogic.SetLibraryNameOnTarget(newTarget, targetLibraryName);
                if (_targetColorDataConverter.DoesTargetNeedCalStandardTypeConversion(newTarget))
                {
                    // Cancel drops just this target and moves on. Yes converts it to XRGA. Any
                    // other answer keeps it unconverted.
                    DialogResult result = _targetColorDataConverter.PromptForCalStandardTypeConversion(newTarget);
                    if (result == DialogResult.Cancel)
                        continue;
                    if (result == DialogResult.Yes)
                        _targetColorDataConverter.ConvertTargetToXRGA(newTarget);
                }

                string colorName = newTarget.TargetColor.ColorName;
                // A clashing target is stored only when the user, or a cached apply-to-all answer,
                // says Yes. New names are stored without asking.
                if (_targetDuplicateNameChecker.DoesTargetAlreadyExist(colorName, targetLibraryName))
                {
                    if (_targetDuplicateNameChecker.PromptToReplace(colorName, targetLibraryName) == DialogResult.Yes)
                        _libraryImportSupportModel.StoreTarget(newTarget);
                }
                else
                    _libraryImportSupportModel.StoreTarget(newTarget);
            }
        }
    }
}
