// Stand-in for the maker's UI library (AlraLio.UI): the font enumerations its scalable controls take.
// The maker's typefaces are not installed here, so every font type is drawn with the system's sans-serif family.
using System.Drawing;

namespace AlraLio.UI
{
    public enum EFontSize { Biggest, Big, Bigger, Header6, Body, Normal, Small }

    public enum EFontStyle { Bold, Semibold, Regular }

    public enum EFontType { MyriadPro, TrimSans }

    /// <summary>Turns the enumerations into a WinForms font.</summary>
    internal static class AlraLioFonts
    {
        internal static Font Create(EFontType type, EFontSize size, EFontStyle style)
        {
            return new Font(FontFamily.GenericSansSerif, PointSize(size), style == EFontStyle.Regular ? FontStyle.Regular : FontStyle.Bold);
        }

        private static float PointSize(EFontSize size)
        {
            switch (size)
            {
                case EFontSize.Biggest:
                    return 14f;
                case EFontSize.Big:
                    return 12f;
                case EFontSize.Bigger:
                case EFontSize.Header6:
                    return 11f;
                case EFontSize.Body:
                    return 10f;
                case EFontSize.Normal:
                    return 9f;
                default:
                    return 8f;
            }
        }
    }
}
