/*
 * Extends the Forms label with four additions: translation by key, start alignment that follows
 * right-to-left languages, a font style delegate that drives FontSize, and a per-platform vertical
 * nudge in Layout. MeasureText refreshes FontSize from that delegate before measuring. On UWP it
 * also trims extra height, worked out from the style's interline. The graphics helper resolved at
 * construction supplies the screen density used by the iOS layout offset.
 */
using VelbeVik.Base;
using VelbeVik.Controls.Other;
using VelbeVik.Models;
using VelbeVik.Navigator;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using System;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.Controls.BasicControls
{
    public class ExtendedLabel : Label
    {
        Func<FontStyle> _fontStyle;
        /// <summary>
        /// This is the amount by which Layout raises the label on iOS, after it is divided by the
        /// density and halved.
        /// </summary>
        public double FontCorrectionFactor;

        string _translationKey;
        readonly IGraphicsHelper _graphicsHelper;
        EllipsisMode _ellipsis;
        private bool _isSelectable;

        public ExtendedLabel()
        {
            BackgroundColor = Color.Transparent;
            _graphicsHelper = Resolver.Resolve<IGraphicsHelper>();
            TextColor = Colors.BaseTextColor();
            // Assigning Start here goes through the hiding property below, so the label starts
            // end-aligned in right-to-left languages.
            HorizontalTextAlignment = TextAlignment.Start;

        }

        public bool Bold { get; set; }

        public bool IsSelectable
        {
            get
            {
                // Look for a possible parent view cell. Grid is only using element so we can't do normal casting
                for (var ancestor = Parent; ancestor != null; ancestor = ancestor.Parent)
                {
                    if (ancestor is ViewCell)
                    {
                        return false;
                    }
                }
                return _isSelectable;
            }
            set => _isSelectable = value;
        }

        public Func<FontStyle> FontStyle
        {
            get => _fontStyle;
            set
            {
                // The delegate is called at once to set FontSize, so it must be non-null.
                // Assigning the same delegate again skips this step.
                if (_fontStyle != value)
                {
                    _fontStyle = value;
                    FontSize = _fontStyle().Size;
                }
            }
        }

        public new TextAlignment HorizontalTextAlignment
        {
            get => base.HorizontalTextAlignment;
            set
            {
                // Only Start is mirrored to End for right-to-left; Center and End pass through
                // unchanged. Because this property hides the base one, setting it through a
                // Label-typed reference skips the mirroring.
                if (value == TextAlignment.Start)
                {
                    base.HorizontalTextAlignment = AppConstants.IsRightToLeft ? TextAlignment.End : TextAlignment.Start;
                    
                }

                else
                {
                    base.HorizontalTextAlignment = value;
                  
                }
            }
        }

        public string TranslationKey
        {
            get => _translationKey;
            set
            {
                _translationKey = value;
                // AutomationId always follows the key, even when translation is disabled and Text
                // is left unchanged.
                AutomationId = value;
                // IsTranslationEnabled is read only here, so it must be false before
                // TranslationKey is assigned if a preset Text is to be kept.
                if (IsTranslationEnabled)
                {
                    Text = TranslationKey.Localize();
                }
            }
        }

        public bool IsTranslationEnabled { get; set; } = true;

        public bool IsChinese => AppConstants.InChineseLanguage;

        public EllipsisMode Ellipsis
        {
            get => _ellipsis;
            set
            {
                if (_ellipsis != value)
                {
                    _ellipsis = value;
                    // PropertyChanged fires only on a real change of mode.
                    OnPropertyChanged(nameof(Ellipsis));
                }
            }
        }

        public double LineHeight { get ; set; } = 1;

        public double LineSpacing { get; set; }

        public bool Justify { get; set; }

        public void Layout(Rectangle r)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    var density = _graphicsHelper.Density;
                    // A density of zero is treated as 1 to avoid a division by zero. Example: a
                    // correction factor of 6 at density 2 raises the label by 1.5 units.
                    density = density == 0f ? 1 : density;
                    base.Layout(new Rectangle(r.X, r.Y - FontCorrectionFactor/density/2, r.Width,
                        r.Height));
                    break;
                // UWP moves the label down by one unit, and Android moves it up by one.
                case Device.UWP:
                    base.Layout(new Rectangle(r.X, r.Y + 1, r.Width, r.Height));
                    break;
                case Device.Android:
                    base.Layout(new Rectangle(r.X, r.Y - 1, r.Width, r.Height));
                    break;
            }
        }

        /// <summary>
        /// Empty or whitespace text measures as zero. Otherwise FontStyle is required and the font
        /// size is refreshed from it before measuring.
        /// </summary>
        internal Size MeasureText(double width, double height = double.PositiveInfinity)
        {
            if (string.IsNullOrWhiteSpace(Text))
            {
                return new Size(0, 0);
            }

            if (_fontStyle == null)
            {
                throw new ArgumentException("FontStyle is missing");
            }

            // FontSize is refreshed on every call, so measuring uses the style's current size even
            // if it changed after FontStyle was set.
            FontSize = _fontStyle().Size;

            var textSize = Measure(width, height);

            if (Device.RuntimePlatform == Device.UWP)
            {
                var fontStyle = _fontStyle();

                double missingHeight;
                // Example with Interline 24 and Size 16: the threshold is 22. A measured height of
                // 40 gives (24 - 16) / 8 = 1, which is below 2 and becomes 0. A height of 20
                // instead subtracts 8 times DecreaseFactor, which is 4 with a factor of 0.5.
                if (textSize.Request.Height > fontStyle.Interline - fontStyle.Size / 4 + 2)
                {
                    missingHeight = ((double)fontStyle.Interline - fontStyle.Size) / 8;
                    if (missingHeight < 2)
                    {
                        missingHeight = 0;
                    }
                }
                else
                {
                    missingHeight = ((double)fontStyle.Interline - fontStyle.Size) * fontStyle.DecreaseFactor;
                }


                return new Size(textSize.Request.Width, textSize.Request.Height - missingHeight);
            }

            return new Size(textSize.Request.Width, textSize.Request.Height);
        }
    }
}
