/*
 * Validates a batch of targets and writes them into a named library. Every name is checked before
 * anything is stored. Targets are then stored in two passes: supported types first, then the rest.
 */
using System;
using System.Collections.Generic;
using ATSIICore.Data;
using ATSIICore.Targets;
using TargetLibrary.Data;

namespace TargetLibrary
{
    public class StoreTargetsModel : IStoreTargetsModel
    {
        private readonly ILibraryImportSupportModel _importSupportModel;
        private readonly TargetImportLogic _targetImportLogic;

        public StoreTargetsModel(ILibraryImportSupportModel importSupportModel, TargetImportLogic targetImportLogic)
        {
            _importSupportModel = importSupportModel;
            _targetImportLogic = targetImportLogic;
        }

        public void ValidateAndStoreTargets(List<Target> targets, string libraryName)
        {
            foreach ( var target in targets )
            {
               var targetName = target.TargetColor.ColorName;
               // The first invalid name throws ApplicationException, so nothing in the batch is
               // stored.
               if (_importSupportModel.IsInvalidColorName(targetName))
               {
                  var errorMessage = 
                     string.Format(ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary()
                                   .GetString("Invalid import file.  Error on target name [{0}]"), targetName);
                  throw new ApplicationException(errorMessage);
               }
            }

            var storedTargets = new List<Target>();
            ImportXmlTargets(libraryName, targets, storedTargets, true);
            // The second pass runs only if the first left something out. Example: with 3 targets,
            // 2 of them of a supported type, the first pass stores 2; since 2 < 3, the second pass
            // stores the remaining one.
            if (storedTargets.Count < targets.Count)
            {
                ImportXmlTargets(libraryName, targets, storedTargets, false);
            }
        }

        private void ImportXmlTargets(string targetLibraryName, IEnumerable<Target> targets, ICollection<Target> storedTargets, bool validSupportedReturnValue)
        {
            foreach (var target in targets)
            {
                // The Contains check keeps a target from being stored twice across the two passes.
                if (!storedTargets.Contains(target) &&
                    _targetImportLogic.IsTargetTypeSupported(target) == validSupportedReturnValue)
                {
                    StoreTarget(targetLibraryName, storedTargets, target);
                }
            }
        }

        private void StoreTarget(string targetLibraryName, ICollection<Target> storedTargets, Target target)
        {
            // The library name is set on the target before it is stored, and the target is
            // recorded only after StoreTarget returns.
            _targetImportLogic.SetLibraryNameOnTarget(target, targetLibraryName);
            _importSupportModel.StoreTarget(target);
            storedTargets.Add(target);
        }
    }
}
