/*
 * Lowercase UTM values for Google Analytics links. Each single-member enum keeps its text in a
 * Description attribute that differs from the member name, so ToString does not give that text.
 */
using System.ComponentModel;

namespace VelbeVik.Services.Utilities.GoogleAnalyticsUtm
{
    public enum Campaign
    {
        [Description("productinfosystem")]
        ProductInfoSystem,
    }

    public enum Medium
    {
        [Description("textlink")]
        Textlink
    }

    public enum Source
    {
        [Description("velbevik")]
        VelbeVik
    }
}
