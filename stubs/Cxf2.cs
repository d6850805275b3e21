// Stand-in for the maker's CxF2 palette library (AlraLio.Utility.CxF2): the palette builder interface that the
// CxF2 and CxF3 palette classes share, and the CxF2 reader. Layout read (the plain form chosen here for CxF2):
//   <CxF xmlns="http://colorexchangeformat.com/CxF2">
//     <Palette Name="Spot colours">                 one CxfPalette each; without Name it takes Read's library name
//       <Sample .../>                               as in the CxF1 layout (Cxf1.cs)
//     </Palette>
//   </CxF>
using System;
using System.Linq;
using System.Xml.Linq;
using AlraLio.Utility.Cxf;

namespace AlraLio.Utility.CxF2
{
    public interface ICxfPaletteBuilder
    {
        /// <summary>The palettes in the file; empty when the file is not in this builder's layout.</summary>
        CxfPalette[] Read(string fileName, string library);

        void Write(CxfPalette palette, string fileName);
    }

    public class Cxf2PaletteBuilder : ICxfPaletteBuilder
    {
        public static readonly XNamespace Ns = "http://colorexchangeformat.com/CxF2";

        public CxfPalette[] Read(string fileName, string library)
        {
            return CxfXml.Children(CxfXml.LoadRoot(fileName, Ns), "Palette")
                .Select(p => new CxfPalette((string)p.Attribute("Name") ?? library, CxfXml.ReadSamples(p)))
                .ToArray();
        }

        public void Write(CxfPalette palette, string fileName)
        {
            throw new NotSupportedException("CxF2 files are only read: nothing calls this, the program exports CxF3.");
        }
    }
}
