/*
 * Shows a caption over a Picker in a fixed-height proportional layout. The caption text, the item
 * list and the selected item are bindable properties, and their change callbacks push values into
 * the inner label and picker. User picks flow back through SelectionChanged into the two-way
 * SelectedItem. That handler is attached only when ItemsSource is first set, so picks are not
 * reported back before any source is assigned.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using CommonServiceLocator;
using AbsoluteLayout = VelbeVik.SubViews.Base.AbsoluteLayout;

namespace VelbeVik.Controls.SubSections
{
    /// <summary>
    /// Caption above a Picker, laid out like LabelledButton, with a two-way bindable selected item.
    /// </summary>
    public class LabelledPicker : AbsoluteLayout
    {
        /// <summary>
        /// Both are created in the constructor and reached only through the properties below.
        /// </summary>
        readonly ExtendedLabel label;
        readonly Picker picker;

        public LabelledPicker()
        {
            label = new ExtendedLabel()
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontStyle = FontStyleProvider.FSStandard
            };
            picker = new Picker();

            Children.Add(label, new Rectangle(0, 0, 1, 0.3), AbsoluteLayoutFlags.All);
            Children.Add(picker, new Rectangle(0, 1, 1, 0.65), AbsoluteLayoutFlags.All);
            // The proportional rectangles split this height, so a height of 100 gives a 30
            // caption, a 5 gap and a 65 picker.
            HeightRequest = 10 * AppConstants.StandardSpace;
        }

        /// <summary>
        /// This and FontStyle pass straight through to the caption; the picker's styling is
        /// unaffected.
        /// </summary>
        public Color TextColor
        {
            get => label.TextColor;
            set => label.TextColor = value;
        }

        public Func<FontStyle> FontStyle
        {
            get => label.FontStyle;
            set => label.FontStyle = value;
        }

        /// <summary>
        /// TextChanged ignores null, so the caption keeps its last text.
        /// </summary>
        public static BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(LabelledPicker), default(string), BindingMode.OneWay, null, TextChanged);

        static void TextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is LabelledPicker view)) return;
            if (!(newValue is string newText)) return;
            view.label.Text = newText;
        }

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        /// <summary>
        /// Items are copied once per assignment; changes made inside the assigned collection are
        /// not picked up by this code.
        /// </summary>
        public static BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable<string>), typeof(LabelledPicker), default(IEnumerable<string>), BindingMode.OneWay, null, ItemsSourceChanged);

        static void ItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is LabelledPicker view)) return;
            if (!(newValue is IEnumerable<string> newTexts)) return;
            // Items are rebuilt completely on every new source; a null source keeps the old items.
            view.picker.Items.Clear();
            foreach (var newText in newTexts)
            {
                view.picker.Items.Add(newText);
            }
            // Keeps the picker's index in step with the bound SelectedItem after the list is
            // rebuilt.
            if (view.SelectedItem != null)
                view.picker.SelectedIndex = view.picker.Items.IndexOf(view.SelectedItem);

            // Unsubscribing first keeps exactly one handler no matter how often the source
            // changes.
            view.picker.SelectedIndexChanged -= view.SelectionChanged;
            view.picker.SelectedIndexChanged += view.SelectionChanged;
        }

        void SelectionChanged(object sender, EventArgs eventArgs)
        {
            // -1 means no selection, as after items are cleared; the bound item is left unchanged
            // then.
            if (picker.SelectedIndex == -1) return;
            // This writes back through the two-way property and runs SelectedChanged, which looks
            // the text up with IndexOf. With items "a", "a" and a previous value "b", picking
            // index 1 sets "a" and moves the selection to index 0.
            SelectedItem = picker.Items[picker.SelectedIndex];
        }

        public IEnumerable<string> ItemsSource
        {
            get
            {
                return (IEnumerable<string>)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// TwoWay by default, so user picks reach the binding source without an explicit mode.
        /// </summary>
        public static BindableProperty SelectedItemProperty = BindableProperty.Create(
           nameof(SelectedItem), typeof(string), typeof(LabelledPicker), default(string), BindingMode.TwoWay, null, SelectedChanged);

        static void SelectedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is LabelledPicker view)) return;
            if (!(newValue is string newText)) return;
            // A value missing from Items gives index -1, clearing the picker's selection. Setting
            // this before the items arrive is applied once they do.
            view.picker.SelectedIndex = view.picker.Items.IndexOf(newText);
        }

        public string SelectedItem
        {
            get
            {
                return (string)GetValue(SelectedItemProperty);
            }
            set
            {
                SetValue(SelectedItemProperty, value);
            }
        }
    }
}
