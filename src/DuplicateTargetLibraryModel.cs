/*
 * Copies every target of a source library into a new library under a different name. Before
 * CreateDuplicateLibrary runs, the caller sets the source with SetSelectedSourceLibrary, and the
 * name and conversion flag with SetDuplicateLibraryOptions, because the copy reads all three
 * fields. Each target is loaded and moved to a new color group named after the new library. Its
 * calibration standard is then checked and its data may be converted to XRGA. The whole list is
 * finally passed to the store model, which validates and writes it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ATSIICore;
using ATSIICore.Targets;
using AlraLio.ColorEnumerations;
using AlraLio.Utility;

namespace TargetLibrary
{
    public class DuplicateTargetLibraryModel : IDuplicateTargetLibraryModel
    {
        private readonly ITargetDataSource _targetDataSource;
        private readonly IPromptForUnknownCalStandard _unknownCalStandardPrompt;
        private readonly IImportTargetColorDataConverter _importTargetColorDataConverter;
        private readonly IStoreTargetsModel _storeTargetsModel;

        private string _sourceTargetLibrary;
        private string _newLibraryName;
        private bool _convertToXRGA;

        public DuplicateTargetLibraryModel(ITargetDataSource targetDataSource,
            IPromptForUnknownCalStandard unknownCalStandardPrompt, 
            IImportTargetColorDataConverter importTargetColorDataConverter,
            IStoreTargetsModel storeTargetsModel)
        {
            _targetDataSource = targetDataSource;
            _unknownCalStandardPrompt = unknownCalStandardPrompt;
            _importTargetColorDataConverter = importTargetColorDataConverter;
            _storeTargetsModel = storeTargetsModel;

            _newLibraryName = GetDefaultDuplicateLibraryName();
            _convertToXRGA = true;
        }
        
        public string GetDefaultDuplicateLibraryName()
        {
            // Formats the localized template with the current source library, so the result
            // depends on whether SetSelectedSourceLibrary has been called yet.
            return string.Format(ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("CopyOfTargetLibrary"), _sourceTargetLibrary);
        }

        public bool IsLibraryNameValid(string newLibraryName)
        {
            // Only null and empty names are rejected; the presenter trims whitespace before
            // calling.
            return !string.IsNullOrEmpty(newLibraryName);
        }

        public bool IsLibraryNameUnique(string newLibraryName)
        {
            ArrayList libraryNames = _targetDataSource.ListTargetLibraryNames();

            if (libraryNames == null || libraryNames.Count == 0)
                return false;

            // The comparison uses string.Equals, which is ordinal and case-sensitive, so a name
            // that differs only in case counts as unique.
            foreach (string libraryName in libraryNames)
            {
                if (libraryName.Equals(newLibraryName))
                {
                    return false;
                }
            }
            return true;
        }

        public void SetDuplicateLibraryOptions(string newLibraryName, bool convertToXRGA)
        {
            _newLibraryName = newLibraryName;
            _convertToXRGA = convertToXRGA;
        }

        public void CreateDuplicateLibrary()
        {
            ArrayList targetNames = _targetDataSource.ListTargetNames(_sourceTargetLibrary);
            // Both helpers are initialized once per run, before any target is examined.
            _unknownCalStandardPrompt.Initialize();
            _importTargetColorDataConverter.Initialize();
            var targets = new List<Target>();

            foreach (string targetName in targetNames)
            {
                Target target = GetTargetAndUpdateLibraryName(targetName);
                // Only characterized and template targets go through the calibration check and
                // conversion; targets of other types are added unchanged.
                if( target.TargetType == ETargetType.CHARACTERIZED ||
                    target.TargetType == ETargetType.TEMPLATE )
                {
                   var targetColor = target.TargetColor;
                   var calStandardType = targetColor.GetCalibrationSpaceType();
                   if (calStandardType == ECalSpaceType.UNKNOWN)
                   {
                      // If the user's answer is still UNKNOWN, the target is left out of the copy
                      // entirely.
                      calStandardType = _unknownCalStandardPrompt.PromptForColor(targetColor.ColorName);
                      if (calStandardType == ECalSpaceType.UNKNOWN)
                      {
                         continue;
                      }
                   }
                   
                   // Conversion happens only when the flag is on, the standard is not an external
                   // device, and the first color data entry is a spectro standard.
                   if( calStandardType != ECalSpaceType.EXTERNAL_DEVICE && _convertToXRGA && 
                       targetColor.ColorDataList.First().GetColorDataType() == ColorData.EColorDataType.SPECTRO_STANDARD )
                   {
                      _importTargetColorDataConverter.ConvertTargetToXRGA(target);
                   }
                }
                targets.Add(target);
            }
            _storeTargetsModel.ValidateAndStoreTargets(targets, _newLibraryName);
        }

        private Target GetTargetAndUpdateLibraryName(string targetName)
        {
            Target target = _targetDataSource.LoadTarget(targetName, _sourceTargetLibrary);
            // One group instance is shared by the target's main color and by every color still in
            // the source library's group; colors in other groups keep their own group.
            var templateColorGroup = new ATSIICore.TemplateColorGroup { Name = _newLibraryName };
            target.TargetColor.ColorGroup = templateColorGroup;
            foreach (var targetColor in target.GetTargetColors())
            {
                if (targetColor.ColorGroupName.Equals(_sourceTargetLibrary))
                {
                    targetColor.ColorGroup = templateColorGroup;
                }
            }

            return target;
        }

        public void SetSelectedSourceLibrary(string sourceLibrary)
        {
            _sourceTargetLibrary = sourceLibrary;
        }
    }
}
