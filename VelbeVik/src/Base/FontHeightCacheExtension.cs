/*
 * Measures how tall one line of an ExtendedLabel's font renders and caches the result per font
 * style and attributes pair in a static dictionary shared by every label. To measure, it swaps a
 * sample text into the label, measures it and puts the text back. A label without a parent or with
 * a negative measured height raises InvalidLabelMeasureException.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.Base
{
    public static class FontHeightCacheExtension
    {
        private static readonly Dictionary<
                Tuple<FontStyle, FontAttributes>, double>
            FontHeightCache = new Dictionary<
                Tuple<FontStyle, FontAttributes>, double>();

        public static double GetFontHeight(this ExtendedLabel label)
        {
            var key = new Tuple<FontStyle, FontAttributes>(label.FontStyle(), label.FontAttributes);
            if (FontHeightCache.ContainsKey(key))
                return FontHeightCache[key];

            var originalText = label.Text;
            label.Text = "Xg";
            var size = label.MeasureText(100, double.PositiveInfinity);
            // The text is restored before the check below, so a throw still leaves the label's
            // text unchanged; a failed measurement is never cached, so a later call measures
            // again.
            label.Text = originalText;

            if (label.Parent == null || size.Height < 0)
                throw new InvalidLabelMeasureException("Cannot measure label, because it has no parent");

            FontHeightCache.Add(key, size.Height);

            return size.Height;
        }
    }

    public class InvalidLabelMeasureException : Exception
    {
        public InvalidLabelMeasureException(string msg) : base(msg)
        {
        }
    }
}
