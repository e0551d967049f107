/*
 * Pairs a caption label above a tile button and exposes bindable properties for the caption, the
 * button text, the button background and the command. Each property's change callback copies the
 * new value onto the matching inner control, so bindings reach the children only through those
 * callbacks. The text colour is a plain property that is forwarded to the button.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using Xamarin.Forms;
using CommonServiceLocator;
using VelbeVik.Services.Utilities;
using AbsoluteLayout = VelbeVik.SubViews.Base.AbsoluteLayout;

namespace VelbeVik.Controls.SubSections
{
    public class LabelledButton : AbsoluteLayout
    {
        readonly Label label;
        readonly TileButton2 button;

        Color _textColor = Color.Default;

        public LabelledButton()
        {
            label = new ExtendedLabel()
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontStyle = FontStyleProvider.FSStandard
            };

            button = new TileButton2();

            // With AbsoluteLayoutFlags.All every rectangle value is proportional. The label spans
            // the full width and the top 30% of the height. The button spans the full width and
            // 65% of the height, with y 1 placing it at the bottom, which leaves 5% between them.
            Children.Add(label, new Rectangle(0, 0, 1, 0.3), AbsoluteLayoutFlags.All);
            Children.Add(button, new Rectangle(0, 1, 1, 0.65), AbsoluteLayoutFlags.All);
            // The fixed height is ten standard spacing units, so the label gets 3 of them and the
            // button 6.5.
            HeightRequest = 10 * AppConstants.StandardSpace;
        }

        public static BindableProperty TextProperty = BindableProperty.Create(
            nameof(LabelText), typeof(string), typeof(LabelledButton), default(string), BindingMode.OneWay, null, TextChanged);

        static void TextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is LabelledButton view)) return;
            // A null or non-string value is ignored, so the label keeps its previous text.
            if (!(newValue is string newText)) return;
            view.label.Text = newText;
        }

        public string LabelText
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

        public static BindableProperty ButtonTextProperty = BindableProperty.Create(
           nameof(ButtonText), typeof(string), typeof(LabelledButton), default(string), BindingMode.OneWay, null, ButtonTextChanged);

        static void ButtonTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is LabelledButton view)) return;
            // Non-string values, including null, leave the button text unchanged.
            if (!(newValue is string newText)) return;
            view.button.Text = newText;
        }

        public string ButtonText
        {
            get
            {
                return (string)GetValue(ButtonTextProperty);
            }
            set
            {
                SetValue(ButtonTextProperty, value);
            }
        }

        public Color TextColor
        {
            get => _textColor;
            set
            {
                // This property is not bindable: the value is kept locally and pushed only to the
                // button, never to the label.
                _textColor = value;
                button.TextColor = value;
            }
        }

        public static BindableProperty ButtonBackgroundProperty = BindableProperty.Create(
         nameof(ButtonBackground), typeof(Color), typeof(LabelledButton), default(Color), BindingMode.OneWay, null, BackgroundChanged);

        static void BackgroundChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is LabelledButton view)) return;
            // The property is declared as Color, so the new value is unboxed directly.
            view.button.BackgroundColor = (Color)newValue;
        }

        public Color ButtonBackground
        {
            get => (Color)GetValue(ButtonBackgroundProperty);
            set
            {
                SetValue(ButtonBackgroundProperty, value);
            }
        }

        public static BindableProperty CommandProperty = BindableProperty.Create(
          nameof(Command), typeof(DelegateCommand), typeof(LabelledButton), default(DelegateCommand), BindingMode.OneWay, null, CommandChanged);

        static void CommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is LabelledButton view)) return;
            // A null command is ignored, so clearing the property leaves the button with its
            // previous command.
            if (!(newValue is DelegateCommand command)) return;
            view.button.Command =command;
        }

        public DelegateCommand Command
        {
            get
            {
                return (DelegateCommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }
    }
}
