/*
 * Named font presets, each a factory that builds a fresh FontStyle through ScaleFont when invoked,
 * so the result reflects the compact and Chinese flags at call time. The four numbers are size and
 * line spacing for normal layouts, then size and line spacing for compact layouts. ScaleFont
 * chooses one pair by AppConstants.IsCompact and enlarges it for Chinese outside compact mode. It
 * then fills in weight, decrease factor and the upper-case flag, which default to Regular, 0.71
 * and false.
 */
using System;

namespace VelbeVik.Utilities
{
    public static class FontStyleProvider
    {
        /// <summary>
        /// These are public, non-readonly static fields, so any code can replace a preset for all
        /// later callers.
        /// </summary>
        public static Func<FontStyle> FSStandard = () => ScaleFont(14, 22, 12, 18);
        public static Func<FontStyle> FSStandardSingleLine = () => ScaleFont(14, 14, 12, 12);

        /// <summary>
        /// Bold standard text passes a decrease factor of 0.2 instead of the default 0.71.
        /// </summary>
        public static Func<FontStyle> FSStandardBold = () => ScaleFont(14, 22, 12, 18, weight: FontStyle.FontWeight.Bold, decreaseFactor: 0.2);
        public static Func<FontStyle> FSStandardBoldSingleLine = () => ScaleFont(14, 14, 12, 12, weight: FontStyle.FontWeight.Bold);

        /// <summary>
        /// In compact mode the size drops to 12 but the line spacing stays 14.
        /// </summary>
        public static Func<FontStyle> FSStandardToUpper = () => ScaleFont(standardSize: 14, interline: 14, standardSizeCompact: 12, interlineCompact: 14, toUpper: true);
        public static Func<FontStyle> FSCarouselSmallText = () => ScaleFont(14, 22, 12, 12, weight: FontStyle.FontWeight.Bold);
        public static Func<FontStyle> FSCarouselStandardText = () => ScaleFont(14, 20, 12, 18);

        public static Func<FontStyle> FSLarger = () => ScaleFont(20, 28, 16, 24);

        public static Func<FontStyle> FSMenuItem = () => ScaleFont(14, 14, 12, 12);
        public static Func<FontStyle> FSContextMenuItem = () => ScaleFont(14, 14, 12, 18);
        public static Func<FontStyle> FSMenuSubItem = () => ScaleFont(12, 12, 10, 10);

        public static Func<FontStyle> FSListViewItem = () => ScaleFont(12, 14, 11, 14);
        
        public static Func<FontStyle> FSPrice = () => ScaleFont(14, 22, 14, 14, weight: FontStyle.FontWeight.Light);
        /// <summary>
        /// This preset passes Regular weight while FSPrice passes Light; the sizes are identical.
        /// </summary>
        public static Func<FontStyle> FSPriceBold = () => ScaleFont(14, 22, 14, 14, weight: FontStyle.FontWeight.Regular);

        #region Toplevel views

        /// <summary>
        /// Here the line spacing (18) is smaller than the size (22), unlike most presets.
        /// </summary>
        public static Func<FontStyle> FSOurBusinessElementTitle = () => ScaleFont(22, 18, 20, 16, weight: FontStyle.FontWeight.Bold);
        public static Func<FontStyle> FSOurBusinessHighligted = () => ScaleFont(17, 16, 15, 13, weight: FontStyle.FontWeight.Bold);
        public static Func<FontStyle> FSOurBusinessStandardSubtitle = () => ScaleFont(14, 19, 12, 15);
        public static Func<FontStyle> FSOurBusinessStandardSubtitleBold = () => ScaleFont(14, 18, 12, 15, weight: FontStyle.FontWeight.Bold);
        public static Func<FontStyle> FSBusinessCircleItemTitle = () => ScaleFont(16, 18, 13, 18, weight: FontStyle.FontWeight.Light);
        public static Func<FontStyle> FSMyProfileSubTitle1 = () => ScaleFont(22, 24, 22, 24);

        #endregion

        public static Func<FontStyle> FSTitle = () => ScaleFont(28, 31, 24, 30, weight: FontStyle.FontWeight.Bold);
        /// <summary>
        /// The size stays 24 in both modes, while the compact line spacing (30) exceeds the normal
        /// one (27).
        /// </summary>
        public static Func<FontStyle> FSSubTitle = () => ScaleFont(24, 27, 24, 30, weight: FontStyle.FontWeight.Light);

        public static Func<FontStyle> FSHeader = () => ScaleFont(18, 22, 16, 20, weight: FontStyle.FontWeight.Bold);

        public static Func<FontStyle> FSAllCaps = () => ScaleFont(12, 16, 10, 14, weight: FontStyle.FontWeight.Light, toUpper: true);

        public static Func<FontStyle> FSSearchHeaderTitles = () => ScaleFont(12, 16, 10, 14);
        public static Func<FontStyle> FSTileTitle = () => ScaleFont(15, 18, 14, 16, weight: FontStyle.FontWeight.Bold);
        public static Func<FontStyle> FSTileSubtitle = () => ScaleFont(15, 18, 14, 16, weight: FontStyle.FontWeight.Light);

        public static Func<FontStyle> FSSideListItemTitle = () => ScaleFont(14, 16, 14, 16, weight: FontStyle.FontWeight.Bold);

        public static Func<FontStyle> FSListViewItemTitle = () => ScaleFont(14, 16, 14, 16, weight: FontStyle.FontWeight.Bold);
        /// <summary>
        /// The compact values (14 and 16) are larger than the normal ones (12 and 14).
        /// </summary>
        public static Func<FontStyle> FSListViewItemSubtitle = () => ScaleFont(12, 14, 14, 16);

        public static Func<FontStyle> FSPresentationTitle = () => ScaleFont(48, 60, 38, 42, weight: FontStyle.FontWeight.Bold);
        public static Func<FontStyle> FSPresentationSubTitle = () => ScaleFont(44, 54, 28, 36, weight: FontStyle.FontWeight.Light);

        public static Func<FontStyle> FSIcon = () => ScaleFont(11, 11, 9, 9);
        public static Func<FontStyle> FSIconBold = () => ScaleFont(11, 11, 9, 9, weight: FontStyle.FontWeight.Bold);
        
        public static Func<FontStyle> FSDocumentsStatus = () => ScaleFont(9, 9, 8, 8);

        public static FontStyle ScaleFont(
            int standardSize,
            int interline,
            int standardSizeCompact,
            int interlineCompact,
            FontStyle.FontWeight weight = FontStyle.FontWeight.Regular,
            double decreaseFactor = 0.71,
            bool toUpper = false)
        {
            double resultSize;
            double resultInterline;

            // For FSStandard, compact mode gives size 12 and line spacing 18; otherwise it gives
            // 14 and 22.
            if (AppConstants.IsCompact)
            {
                resultSize = standardSizeCompact;
                resultInterline = interlineCompact;
            }
            else
            {
                resultSize = standardSize;
                resultInterline = interline;
            }

            if (AppConstants.InChineseLanguage)
            {
                // Chinese enlarges only the non-compact values by 20 percent, then rounds them.
                // Size 14 becomes 16.8 and rounds to 17; line spacing 22 becomes 26.4 and rounds
                // to 26.
                if (!AppConstants.IsCompact)
                {
                    resultSize = Math.Round(resultSize * 1.20);
                    resultInterline = Math.Round(resultInterline * 1.20);
                }
                
                // Under Chinese the decrease factor is always zero, in compact mode too,
                // overriding any value passed in.
                decreaseFactor = 0;
            }

            // Both values are already whole numbers after the branches above, so the truncation
            // and the cast leave them unchanged.
            return new FontStyle
            {
                Size = (int)Math.Truncate(resultSize),
                Interline = (int)resultInterline,
                Weight = weight,
                DecreaseFactor = decreaseFactor,
                ToUpper = toUpper
            };
        }
    }
}
