using System;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.Controls.DocumentationSection
{
    public class SimplePicker : Picker
    {
        public string HintText { get; set; } = string.Empty;

        public SimplePicker()
        {
            // IsBusy only follows focus on platforms other than UWP; on UWP it stays false.
            if (Device.RuntimePlatform != "UWP")
            {
                Focused += OnFocus;
                Unfocused += OnUnFocus;
            }
            // Set through the overriding property below, so Start becomes End for right-to-left
            // languages.
            HorizontalTextAlignment = AppConstants.IsRightToLeft
                ? TextAlignment.End
                : TextAlignment.Start; //Hack for pickers that doesnt change text align with flow direction
        }

        Func<FontStyle> _fontStyle;

        /// <summary>
        /// Hides the base member; code reaching this control through its base type sees the base
        /// FontStyle instead.
        /// </summary>
        public new Func<FontStyle> FontStyle
        {
            get { return _fontStyle; }
            set
            {
                if (_fontStyle != value)
                {
                    _fontStyle = value;
                    OnPropertyChanged(nameof(FontStyle));
                }
            }
        }

        public new TextAlignment HorizontalTextAlignment
        {
            get => base.HorizontalTextAlignment;
            set
            {
                // Start is mapped to End in right-to-left mode; Center and End are passed through
                // unchanged.
                if (value == TextAlignment.Start)
                {
                    base.HorizontalTextAlignment = AppConstants.IsRightToLeft ? TextAlignment.End : TextAlignment.Start;
                    return;
                }

                base.HorizontalTextAlignment = value;
            }
        }

        public bool IsChinese => AppConstants.InChineseLanguage;
        /// <summary>
        /// Gets a value indicating whether this instance is busy.
        /// </summary>
        public bool IsBusy { get; private set; }

        private void OnFocus(object sender, FocusEventArgs e)
        {
            IsBusy = true;
        }

        private void OnUnFocus(object sender, FocusEventArgs e)
        {
            IsBusy = false;
        }
    }
}
