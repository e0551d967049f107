/*
 * An Entry subclass that adds bindable properties for Font, XAlign, HasBorder and
 * PlaceholderTextColor, a TranslationKey, and left and right swipe hooks. The class only stores
 * these values. Nothing in it reads them, and the swipe handlers only forward to the delegate
 * fields.
 */
using VelbeVik.Controls.ControlsBase;
using System;
using Xamarin.Forms;

namespace VelbeVik.Controls.BasicControls
{
    public class ExtendedEntry : Entry
    {
        public static readonly BindableProperty FontProperty =
            BindableProperty.Create(
                "Font",
                typeof(Font),
                typeof(ExtendedEntry),
                default(Font),
                BindingMode.OneWay);

        public static readonly BindableProperty XAlignProperty =
            BindableProperty.Create(
                "XAlign",
                typeof(TextAlignment),
                typeof(ExtendedEntry),
                TextAlignment.Start,
                BindingMode.OneWay);

        public static readonly BindableProperty HasBorderProperty =
            BindableProperty.Create(
                "HasBorder",
                typeof(bool),
                typeof(ExtendedEntry),
                true,
                BindingMode.OneWay);

        public static readonly BindableProperty PlaceholderTextColorProperty =
            BindableProperty.Create(
                "PlaceholderTextColor",
                typeof(Color),
                typeof(ExtendedEntry),
                Color.Default,
                BindingMode.OneWay);

        /// <summary>
        /// These are public delegate fields, not events, so any caller can replace or invoke them
        /// directly.
        /// </summary>
        public EventHandler LeftSwipe;
        public EventHandler RightSwipe;

        public ExtendedEntry()
        {
            TextColor = Colors.BaseTextColor();
            PlaceholderColor = Colors.GrayTextColor();
            // Both placeholder colour properties start as the same gray.
            PlaceholderTextColor = Colors.GrayTextColor();
        }

        public Font Font
        {
            get => (Font) GetValue(FontProperty);
            set => SetValue(FontProperty, value);
        }

        public TextAlignment XAlign
        {
            get => (TextAlignment) GetValue(XAlignProperty);
            set => SetValue(XAlignProperty, value);
        }

        public bool HasBorder
        {
            get => (bool) GetValue(HasBorderProperty);
            set => SetValue(HasBorderProperty, value);
        }

        public Color PlaceholderTextColor
        {
            get => (Color) GetValue(PlaceholderTextColorProperty);
            set => SetValue(PlaceholderTextColorProperty, value);
        }

        private string _translationKey;

        public string TranslationKey
        {
            get => _translationKey;
            set
            {
                _translationKey = value;
                // The key doubles as the AutomationId, so setting it also changes how UI
                // automation finds the control.
                AutomationId = value;
            }
        }

        public bool HasDeleteButton { get; set; } = true;

        /// <summary>
        /// The original sender is dropped; handlers always receive this entry as the sender.
        /// </summary>
        public void OnLeftSwipe(object sender, EventArgs e)
        {
            LeftSwipe?.Invoke(this, e);
        }

        public void OnRightSwipe(object sender, EventArgs e)
        {
            RightSwipe?.Invoke(this, e);
        }
    }
}
