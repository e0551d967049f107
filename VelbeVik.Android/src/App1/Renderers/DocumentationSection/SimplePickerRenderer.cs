/*
 * Renders SimplePicker on Android as a picker whose native text field shows the element's hint
 * text, has a transparent background, ignores long presses and uses one of three typefaces loaded
 * once from the app's assets. OnElementChanged does the setup and hooks BeforeTextChanged so the
 * hint is put back when the text is cleared, and Dispose unhooks it. Later property changes tie
 * the native control's enabled state to input transparency.
 */
using System.Diagnostics;
using Android.Content;
using Android.Graphics;
using Android.Text;
using VelbeVik.Controls.DocumentationSection;
using App1.Renderers.DocumentationSection;
using Plugin.CurrentActivity;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

[assembly: ExportRenderer(typeof(SimplePicker), typeof(SimplePickerRenderer))]
namespace App1.Renderers.DocumentationSection

{
    public class SimplePickerRenderer : PickerRenderer 
    {
        /// <summary>
        /// Static initializers run in text order, so this activity must be captured before the
        /// typefaces below read its assets; all three are loaded once, from whatever activity is
        /// current when the type is first used.
        /// </summary>
        private static readonly Android.App.Activity _context = CrossCurrentActivity.Current.Activity;
        public static readonly Typeface Face  = Typeface.CreateFromAsset(_context.Assets, "ABBvoice_Rg.ttf");
        public static readonly Typeface FaceBold  = Typeface.CreateFromAsset(_context.Assets, "ABBvoice_Bd.ttf");
        public static readonly Typeface FaceLight = Typeface.CreateFromAsset(_context.Assets, "ABBvoice_Lt.ttf");

        private string _hintText;

        public SimplePickerRenderer(Context context) : base(context)
        {
            // Turns off the base renderer's automatic packaging of child renderers.
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            // Setup runs only for a SimplePicker whose native control already exists; other
            // elements keep the stock picker look.
            if (e.NewElement is SimplePicker simplePicker && Control != null)
            {
                _hintText = simplePicker.HintText;
                Control.Hint = _hintText;
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
                Control.LongClickable = false;
                // Keeps the hint in sync with clearing of the text; unhooked again in Dispose.
                Control.BeforeTextChanged += ControlOnBeforeTextChanged;

                if (simplePicker.FontStyle != null)
                {
                    var style = simplePicker.FontStyle();
                    // A weight other than these three leaves the typeface the base renderer set.
                    switch (style.Weight)
                    {
                        case VelbeVik.Utilities.FontStyle.FontWeight.Normal:
                            Control.Typeface = Face;
                            break;
                        case VelbeVik.Utilities.FontStyle.FontWeight.Bold:
                            Control.Typeface = FaceBold;
                            break;
                        case VelbeVik.Utilities.FontStyle.FontWeight.Light:
                            Control.Typeface = FaceLight;
                            break;
                    }
                    Control.TextSize = (float)style.Size;
                    // The extra spacing is zero and the multiplier is line height over font size,
                    // e.g. Interline 20 and Size 16 give 1.25.
                    Control.SetLineSpacing(0.0f, (float)style.Interline / (float)style.Size);
                }
                else
                {
                    // Without a style only the regular face is set; text size and line spacing
                    // stay as they were.
                    var face = Face;
                    Control.Typeface = face;
                }
            }
        }

        private void ControlOnBeforeTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            // AfterCount 0 means the change removes text without inserting any, such as clearing
            // the selection, so the stored hint is shown again.
            if (textChangedEventArgs.AfterCount == 0)
            {
                Control.Hint = _hintText;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (Control != null)
            {
                Control.BeforeTextChanged -= ControlOnBeforeTextChanged;
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == SimplePicker.InputTransparentProperty.PropertyName)
            {
                // The native control is disabled while InputTransparent is set, so it cannot be
                // tapped to open the picker.
                Control.Enabled = !InputTransparent;
            }
        }

    }
}
