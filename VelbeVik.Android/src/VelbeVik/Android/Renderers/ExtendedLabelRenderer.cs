/*
 * Applies custom fonts, sizing, line spacing, wrapping and truncation from an extended
 * Xamarin.Forms label to the Android TextView. Bundled typefaces load once from app assets, with
 * regular, bold and light faces each in a standard and a Chinese variant. FixText re-applies all
 * settings after the element is set and after every property change. It also rewrites the
 * displayed text so soft hyphens become zero-width spaces. For the multi-line ellipsis mode,
 * OnLayout sets the maximum line count from the height the label is given.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.OS;
using VelbeVik.Android.Renderers;
using VelbeVik.Controls.BasicControls;
using Android.Widget;
using Application = Xamarin.Forms.Application;
using Activity = Android.App.Activity;
using static Android.Graphics.Typeface;
using static Xamarin.Forms.Platform.Android.Platform;
using FontStyle = VelbeVik.Utilities.FontStyle;
using VelbeVik.Controls.Other;

[assembly: Xamarin.Forms.ExportRenderer(typeof(VelbeVik.Controls.BasicControls.ExtendedLabel), typeof(VelbeVik.Android.Renderers.ExtendedLabelRenderer))]
namespace VelbeVik.Android.Renderers
{
    public class ExtendedLabelRenderer : Xamarin.Forms.Platform.Android.LabelRenderer
    {
        public ExtendedLabelRenderer(Context context) : base(context)
        {
        }

        #region private members & Statics

        private ExtendedLabel _label;

        /// <summary>
        /// Read during static initialization, so a current activity must exist before this renderer
        /// type is first used.
        /// </summary>
        private static readonly Activity _context = Xamarin.Essentials.Platform.CurrentActivity;

        public static readonly Typeface Face = CreateFromAsset(_context.Assets, "ABBvoice_Rg.ttf");
        public static readonly Typeface FaceBold = CreateFromAsset(_context.Assets, "ABBvoice_Bd.ttf");
        public static readonly Typeface FaceLight = CreateFromAsset(_context.Assets, "ABBvoice_Lt.ttf");
        public static readonly Typeface FaceCn = CreateFromAsset(_context.Assets, "ABBvoice_CNSG_Rg.ttf");
        public static readonly Typeface FaceBoldCn = CreateFromAsset(_context.Assets, "ABBvoice_CNSG_Bd.ttf");
        public static readonly Typeface FaceLightCn = CreateFromAsset(_context.Assets, "ABBvoice_CNSG_Lt.ttf");

        #endregion

        #region Overrides

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);
            _label = (ExtendedLabel)e.NewElement;
            FixText();
        }

        /// <summary>
        /// Errors while applying font and wrapping settings are swallowed, so the text rewrite at
        /// the end still runs.
        /// </summary>
        private void FixText()
        {
            if (Control != null && _label != null)
            {
                FontStyle fontStyle = null;

                Control.SetTextIsSelectable(_label.IsSelectable);

                try
                {
                    if (_label.FontStyle != null)
                    {
                        // FontStyle is invoked here to produce the style, so weight, size and
                        // spacing come from that call's result.
                        fontStyle = _label.FontStyle();

                        switch (fontStyle.Weight)
                        {
                            case FontStyle.FontWeight.Regular:
                                Control.Typeface = _label.IsChinese ? FaceCn : Face;
                                break;
                            case FontStyle.FontWeight.Bold:
                                Control.Typeface = _label.IsChinese ? FaceBoldCn: FaceBold;
                                break;
                            case FontStyle.FontWeight.Light:
                                Control.Typeface = _label.IsChinese ? FaceLightCn : FaceLight;
                                break;
                        }
                        Control.TextSize = (float)fontStyle.Size;
                        // Interline is turned into a multiplier of the text size, e.g. size 16
                        // with interline 24 gives 1.5.
                        Control.SetLineSpacing(0, (float)fontStyle.Interline / (float)fontStyle.Size);
                    }
                    else
                    {
                        Control.Typeface = _label.IsChinese ? FaceCn : Face;
                    }

                    switch (_label.Ellipsis)
                    {
                        case EllipsisMode.None:
                            // Assigning LineBreakMode on the element raises a property change when
                            // the value differs, which calls FixText again.
                            _label.LineBreakMode = Xamarin.Forms.LineBreakMode.WordWrap;
                            Control.SetSingleLine(false);
                            SetHypentation(true);
                            // Lifts any line limit left by an earlier mode or by OnLayout.
                            if (Control.MaxLines > 0) Control.SetMaxLines(int.MaxValue);
                            Control.Ellipsize = null;
                            break;
                        case EllipsisMode.SingleLineClip:
                            _label.LineBreakMode = Xamarin.Forms.LineBreakMode.CharacterWrap;
                            Control.SetSingleLine(true);
                            SetHypentation(false);
                            Control.Ellipsize = null;
                            break;
                        case EllipsisMode.SingleLineEllipsis:
                            _label.LineBreakMode = Xamarin.Forms.LineBreakMode.TailTruncation;
                            Control.SetSingleLine(true);
                            SetHypentation(false);
                            Control.SetMaxLines(1);
                            Control.Ellipsize = TextUtils.TruncateAt.End;
                            break;
                        case EllipsisMode.MultiLineEllipsis:
                            _label.LineBreakMode = Xamarin.Forms.LineBreakMode.TailTruncation;
                            Control.SetSingleLine(false);
                            SetHypentation(true);
                            Control.Ellipsize = TextUtils.TruncateAt.End;
                            break;
                        default:
                            Control.SetSingleLine(false);
                            SetHypentation(true);
                            break;
                    }

                    // All caps is only switched on here, when the style asks for upper case.
                    if (fontStyle!=null)
                    {
                        var upper = fontStyle.ToUpper;
                        if (upper)
                        {
                            Control.SetAllCaps(upper);
                        }
                    }
                }
                catch (Exception e) { }

                if (!string.IsNullOrEmpty(_label.Text))
                {
                    // Each UTF-16 code unit is copied, with U+00AD soft hyphens replaced by U+200B
                    // zero-width spaces; surrogate pairs pass through unchanged.
                    var chunk = _label.Text.Select(Convert.ToUInt16).ToList();
                    var mText = new StringBuilder(string.Empty);
                    foreach (var unicode in chunk)
                    {
                        if (unicode == 0x00ad)
                        {
                            mText.Append("\u200B");
                        }
                        else
                        {
                            mText.Append((char)unicode);
                        }
                    }

                    // Runs on every property change, so it replaces the text that the base
                    // renderer set.
                    Control.Text = mText.ToString();
                }
            }
        }

        /// <summary>
        /// On API 23 and above, enabling selects high-quality breaking with full hyphenation;
        /// disabling selects simple breaking without hyphenation, and older versions are left as
        /// they are.
        /// </summary>
        private void SetHypentation(Boolean enable)
        {
            if (enable)
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    Control.BreakStrategy = BreakStrategy.HighQuality; // or BreakStrategy.Balanced can be chosen
                    Control.HyphenationFrequency = HyphenationFrequency.Full; // or other modes like - 'None'
                    Control.FontFeatureSettings = "'onum'"; // this is for old numbers
                }
            }
            else
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    Control.BreakStrategy = BreakStrategy.Simple; // or BreakStrategy.Balanced can be chosen
                    Control.HyphenationFrequency = HyphenationFrequency.None; // or other modes like - 'None'
                }
            }
        }

        /// <summary>
        /// Re-applies all styling on every property change, not only on changes to text or font.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            FixText();
        }

        /// <summary>
        /// Sets the line limit before base layout so the ellipsis falls on the last line that fits.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (Control != null && _label != null)
            {
                if (_label.Ellipsis == EllipsisMode.MultiLineEllipsis)
                {
                    double height = b - t;
                    float lineHeight = Control.TextSize * Control.LineSpacingMultiplier + Control.LineSpacingExtra;
                    // The last line needs only the text size, not a full line height; e.g. height
                    // 100, size 20, line height 30 gives (100+30-20)/30, truncated to 3 lines.
                    int maxLines = (int)((height + lineHeight - Control.TextSize) / lineHeight);
                    if (height > 0 && t >= 0 && b > 0 && maxLines >= 0)
                    {
                        Control.SetMaxLines(maxLines);
                    }
                }
            }
            base.OnLayout(changed, l, t, r, b);
        }

        #endregion
    }
}
