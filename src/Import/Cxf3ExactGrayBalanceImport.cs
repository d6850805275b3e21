using System.Collections.Generic;

namespace TargetLibrary.Import
{
    using com.colorexchangeformat.v3;
    using System;
    using System.Linq;
    using ATSIICore.Utility;
    using ColorBar;

    /// <summary>
    /// Methods for importing an exactgraybalance target set from a CxF file.
    /// </summary>
    public class Cxf3ExactGrayBalanceImport
    {
        /// <summary>
        /// Find all process ink solids in a block.
        /// </summary>
        /// <param name="cxf">CxF.</param>
        /// <returns>List of names of process solids.</returns>
        public List<string> FindProcessSolids(CxF cxf)
        {
            List<string> processSolidsNames = new List<string>();
            ObjectCollection objectCollection = cxf.Resources.ObjectCollection;

            for (uint i = 0; i < objectCollection.size_Object(); i++)
            {
                com.colorexchangeformat.v3.Object o = objectCollection.get_Object(i);
                EPatchType type = Cxf3ExactUtils.GetColorObjectPatchType(o);
                string colorType = Cxf3ExactUtils.GetPatchSettingsTagCollectionTagValue(o, "Patch Color Type");

                // Only sample patches whose "Patch Color Type" tag names cyan, magenta or yellow
                // are kept; black and other inks are left out, and the names go into the list in
                // collection order.
                if (
                    type == EPatchType.SamplePatch 
                    && colorType.In("Process Color Magenta", "Process Color Cyan", "Process Color Yellow")
                   )
                {
                    processSolidsNames.Add(o.Name);
                }
            }

            // The count rule is exact, so a duplicated process colour still counts toward three,
            // and an empty collection also ends in this exception.
            if (processSolidsNames.Count != 3)
            {
                throw new ApplicationException("Incorrect number of non-black process inks: " + processSolidsNames.Count);
            }

            return processSolidsNames;
        }

    }
}
