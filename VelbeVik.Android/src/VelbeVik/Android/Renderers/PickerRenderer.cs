/*
 * Replaces the stock Forms picker dialog on Android with an AlertDialog that wraps a NumberPicker
 * listing the picker's items. A click first picks a usable context, then ShowPicker builds the
 * dialog, marks the element focused and stores the dialog in _dialog. OK writes the wheel position
 * back to SelectedIndex and to the field text. Cancel, OK and dismissal all clear focus and reset
 * _dialog, which lets the next click open a new dialog. Detaching the view dismisses any open
 * dialog.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using VelbeVik.Android.Renderers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(Xamarin.Forms.Picker), typeof(VelbeVik.Android.Renderers.PickerRenderer))]
namespace VelbeVik.Android.Renderers
{
    public class PickerRenderer : Xamarin.Forms.Platform.Android.PickerRenderer, IPickerRenderer
    {
        /// <summary>
        /// Set while a dialog is showing; ShowPicker returns early when it is set, so a second
        /// click does not stack another dialog.
        /// </summary>
        private AlertDialog _dialog;

        public PickerRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnDetachedFromWindow()
        {
            _dialog?.Dismiss();

            base.OnDetachedFromWindow();
        }

        void IPickerRenderer.OnClick()
        {
            Context context;
            var activity = Context as Activity; // Activity isn't immediately returned on modals
            // A finishing activity is not used to host the dialog; the current activity from
            // Xamarin.Essentials is taken instead.
            if (activity != null)
                context = !activity.IsFinishing ? Context : GetCurrentActivity();
            else
                context = GetCurrentActivity();

            ShowPicker(context);
        }

        private void ShowPicker(Context context)
        {
            var model = Element;

            if (_dialog != null)
                return;

            var picker = new NumberPicker(context);

            // For 3 items the wheel runs from 0 to 2, matching the item indices; with no items its
            // range and value are left at their defaults.
            if (model.Items != null && model.Items.Any())
            {
                picker.MaxValue = model.Items.Count - 1;
                picker.MinValue = 0;
                //Fix for NumberPicker cutting off substrings
                picker.SetDisplayedValues(ModifyDataToPreventSubstringsInNumberPicker(model.Items.ToArray()));
                picker.WrapSelectorWheel = false;
                picker.DescendantFocusability = DescendantFocusability.BlockDescendants;
                picker.Value = model.SelectedIndex;
            }

            var layout = new LinearLayout(context) { Orientation = Orientation.Vertical };
            layout.AddView(picker);

            // Focus is raised before the dialog is shown and lowered again on every exit path
            // below.
            Element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);

            var builder = new AlertDialog.Builder(context);
            builder.SetView(layout);
            // When TitleColor was set explicitly, the whole title is wrapped in a color span
            // instead of being set as plain text.
            if (!Element.IsSet(Picker.TitleColorProperty))
            {
                builder.SetTitle(model.Title ?? "");
            }
            else
            {
                var title = new SpannableString(model.Title ?? "");
                title.SetSpan(new ForegroundColorSpan(model.TitleColor.ToAndroid()), 0, title.Length(),
                    SpanTypes.ExclusiveExclusive);
                builder.SetTitle(title);
            }

            builder.SetNegativeButton(global::Android.Resource.String.Cancel, (s, a) =>
            {
                Element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                _dialog = null;
            });
            builder.SetPositiveButton(global::Android.Resource.String.Ok, (s, a) =>
            {
                // Element is null-checked here because it can change while the dialog is open,
                // while model still holds the element captured when the dialog was built.
                Element?.SetValueFromRenderer(Picker.SelectedIndexProperty, picker.Value);
                if (Element != null)
                {
                    if (model.Items.Count > 0 && Element.SelectedIndex >= 0)
                    {
                        Control.Text = model.Items[Element.SelectedIndex];
                    }

                    Element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                }
                _dialog = null;
            });
            _dialog = builder.Create();
            // Runs for back presses and outside taps as well as after the buttons, so focus and
            // _dialog are reset however the dialog closes.
            _dialog.DismissEvent += (sender, args) =>
            {
                Element?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                _dialog = null;
            };
            _dialog.Show();
        }

        /// <summary>
        /// Pads each item with two trailing spaces in place, so "Red" becomes "Red  "; the array
        /// comes from ToArray, so model.Items keeps its original strings.
        /// </summary>
        private string[] ModifyDataToPreventSubstringsInNumberPicker(string[] dataList)
        {
            var i = 0;
            foreach (var data in dataList)
            {
                dataList[i++] = data + "  ";
            }
            return dataList;
        }
        private Activity GetCurrentActivity() => Xamarin.Essentials.Platform.CurrentActivity;
    }
}
