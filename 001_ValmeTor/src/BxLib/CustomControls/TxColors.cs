/*
 * Looks up the colour a control should draw a named colour with under a given skin, and GetColor
 * is the only way to read it. There is one shared table of colours. Only Flat changes anything: it
 * reads each gradient's end colour from its begin entry, so those gradients draw as one solid
 * colour. Royale, Summer and Skinable all return the table entries unchanged.
 */
using System.Collections.Generic;
using System.Drawing;

namespace BxLib
{
    /// <summary>The colour skins of the add-on's Windows Forms windows (see TxColors).</summary>
    public enum TxColorSkin
    {
        Flat,
        Royale,
        Summer,
        Skinable
    }

    /// <summary>The named colours the add-on's own Windows Forms controls draw with.</summary>
    public enum TxColorType
    {
        MainText,
        SelectionText,
        WindowBackground,
        WindowIsReadonly,
        WindowIsReadonlyBackground,
        HighlightedSelection,
        Stripes,
        DetailShadow,
        GridHeaderBegin,
        GridHeaderEnd,
        BasicColumn,
        BasicColumnEnd,
        BasicColumnSelected,
        BasicDecorationElementLabel,
        ColorGanttTitleHeader,
        ColorGanttTitleHeaderText,
        ColorGanttTitleHeaderGradientEnd,
        ColorLinearGradient_ResourceStrip_Upper,
        ColorLinearGradient_ResourceStrip_Border,
        ColorLinearGradient_ResourceStrip_Text
    }

    /// <summary>
    /// The colour of each TxColorType in a skin. Flat has no gradients: the end colours of a
    /// gradient are its begin colours there.
    /// </summary>
    public static class TxColors
    {
        /// <summary>
        /// One entry for each of the 20 TxColorType members, and GetColor indexes this table
        /// directly. A new enum member without an entry here makes GetColor throw
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<TxColorType, Color> theColors = new Dictionary<TxColorType, Color>
        {
            { TxColorType.MainText, Color.Black },
            { TxColorType.SelectionText, Color.White },
            { TxColorType.WindowBackground, Color.White },
            { TxColorType.WindowIsReadonly, Color.FromArgb(0x40, 0x40, 0x40) },
            { TxColorType.WindowIsReadonlyBackground, Color.FromArgb(0xF4, 0xF4, 0xF4) },
            { TxColorType.HighlightedSelection, Color.FromArgb(0x31, 0x6A, 0xC5) },
            { TxColorType.Stripes, Color.FromArgb(0xD8, 0xD8, 0xD8) },
            { TxColorType.DetailShadow, Color.FromArgb(0xA0, 0xA0, 0xA0) },
            { TxColorType.GridHeaderBegin, Color.FromArgb(0xF0, 0xF0, 0xE8) },
            { TxColorType.GridHeaderEnd, Color.FromArgb(0xC8, 0xC8, 0xB8) },
            { TxColorType.BasicColumn, Color.FromArgb(0xE8, 0xEC, 0xF4) },
            { TxColorType.BasicColumnEnd, Color.FromArgb(0xB4, 0xC0, 0xD8) },
            { TxColorType.BasicColumnSelected, Color.FromArgb(0xFF, 0xD8, 0x6C) },
            { TxColorType.BasicDecorationElementLabel, Color.Black },
            { TxColorType.ColorGanttTitleHeader, Color.FromArgb(0xE8, 0xEC, 0xF4) },
            { TxColorType.ColorGanttTitleHeaderText, Color.FromArgb(0x20, 0x30, 0x50) },
            { TxColorType.ColorGanttTitleHeaderGradientEnd, Color.FromArgb(0xA8, 0xB8, 0xD8) },
            { TxColorType.ColorLinearGradient_ResourceStrip_Upper, Color.FromArgb(0xF0, 0xF0, 0xE8) },
            { TxColorType.ColorLinearGradient_ResourceStrip_Border, Color.FromArgb(0x90, 0x90, 0x80) },
            { TxColorType.ColorLinearGradient_ResourceStrip_Text, Color.Black },
        };

        /// <summary>
        /// Works in two steps: it may swap the requested type for another one, and then it reads
        /// the table. For example, (Flat, GridHeaderEnd) returns the GridHeaderBegin colour F0F0E8,
        /// while (Summer, GridHeaderEnd) returns C8C8B8.
        /// </summary>
        public static Color GetColor(TxColorSkin skin, TxColorType type)
        {
            // Only the three gradient end colours are redirected. Every other type, under every
            // skin, falls through to the table lookup unchanged.
            if (skin == TxColorSkin.Flat)
            {
                switch (type)
                {
                    case TxColorType.GridHeaderEnd: type = TxColorType.GridHeaderBegin; break;
                    case TxColorType.BasicColumnEnd: type = TxColorType.BasicColumn; break;
                    case TxColorType.ColorGanttTitleHeaderGradientEnd: type = TxColorType.ColorGanttTitleHeader; break;
                }
            }
            return theColors[type];
        }
    }
}
