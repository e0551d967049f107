/*
 * Android renderer for SimplePicker. It shows the element's hint text, clears the background,
 * turns off long-click, and aligns text right or left according to the layout direction. It also
 * picks one of three bundled fonts by the weight from the element's FontStyle delegate. The
 * typefaces load once, when the class is first used, from the assets of the activity current at
 * that time. The hint is set again after text is removed, and InputTransparent changes enable or
 * disable the native control.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using VelbeVik.Controls.DocumentationSection;
using VelbeVik.Utilities;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(VelbeVik.Controls.DocumentationSection.SimplePicker), typeof(VelbeVik.Android.Renderers.DocumentationSection.SimplePickerRenderer))]
namespace VelbeVik.Android.Renderers.DocumentationSection
{
    public class SimplePickerRenderer : PickerRenderer
    {
        /// <summary>
        /// Static, so it is read once at type initialization; the three typefaces below load from
        /// this activity's assets.
        /// </summary>
        private static readonly Activity _context = Xamarin.Essentials.Platform.CurrentActivity;
        public static readonly Typeface Face = Typeface.CreateFromAsset(_context.Assets, "ABBvoice_Rg.ttf");
        public static readonly Typeface FaceBold = Typeface.CreateFromAsset(_context.Assets, "ABBvoice_Bd.ttf");
        public static readonly Typeface FaceLight = Typeface.CreateFromAsset(_context.Assets, "ABBvoice_Lt.ttf");
        /// <summary>
        /// Kept so the hint can be set again after deletions.
        /// </summary>
        private string _hintText;

        public SimplePickerRenderer(Context context) : base(context)
        {
            // Turns off automatic creation of renderers for child elements.
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);

            var element = e.NewElement as SimplePicker;
            // Control is null if the base renderer created no native view, and element is null
            // when the picker is detached or is not a SimplePicker.
            if (element != null && Control != null)
            {
                _hintText = element.HintText;

                Control.Hint = _hintText;
                Control.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
                Control.LongClickable = false;
                Control.BeforeTextChanged += ControlOnBeforeTextChanged;
                Control.Gravity = AppConstants.IsRightToLeft ? GravityFlags.Right : GravityFlags.Left;

                if (element.FontStyle != null)
                {
                    var fontStyle = element.FontStyle();
                    // A weight outside these three cases keeps the control's current typeface, but
                    // size and spacing are still applied.
                    switch (fontStyle.Weight)
                    {
                        case FontStyle.FontWeight.Regular:
                            Control.Typeface = Face;
                            break;

                        case FontStyle.FontWeight.Bold:
                            Control.Typeface = FaceBold;
                            break;

                        case FontStyle.FontWeight.Light:
                            Control.Typeface = FaceLight;
                            break;
                    }
                    Control.TextSize = (float)fontStyle.Size;
                    // The multiplier is Interline / Size with no extra spacing; for example, size
                    // 16 and interline 20 give 1.25.
                    Control.SetLineSpacing(0, (float)fontStyle.Interline / (float)fontStyle.Size);
                }
                else
                {
                    Control.Typeface = Face;
                }
            }
        }

        private void ControlOnBeforeTextChanged(object sender, global::Android.Text.TextChangedEventArgs textChangedEventArgs)
        {
            // AfterCount is zero when characters are removed and none inserted, such as when the
            // field is cleared.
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

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Disabling the native control when the element is input-transparent stops it
            // accepting input.
            if (e.PropertyName == nameof(InputTransparent))
            {
                Control.Enabled = !InputTransparent;
            }
        }
    }
}
