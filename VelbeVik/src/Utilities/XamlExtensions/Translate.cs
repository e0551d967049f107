/*
 * XAML markup extension that returns the localized form of its Text, which can be written as the
 * element's content. Null text gives an empty string.
 */
using VelbeVik.Services;
using VelbeVik.Services.Language;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelbeVik.Utilities.XamlExtensions
{
    [ContentProperty(nameof(Text))]
    public class Translate : IMarkupExtension
    {
        public Translate()
        {

        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return string.Empty;
            }

            // Localization runs once, when ProvideValue is called, and the returned string is
            // fixed from then on.
            return Text.Localize();
        }

        public string Text { get; set; }
    }
}
