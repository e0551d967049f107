/*
 * Shows a short-lived coloured banner with one line of text over a ContentView. ShowWarn and
 * ShowInfo each pick colours and build a hidden toast through the private constructor and Create.
 * AnimateToast then attaches it to the parent's content layout, fades it in and out, and detaches
 * it. The property setters push each value straight into the inner label or background band, so
 * both must already be built by the constructor.
 */
using VelbeVik.Utilities;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Base.GenericView;
using Xamarin.Forms;
using ContentView = Xamarin.Forms.ContentView;
using System;
using System.Threading.Tasks;

namespace VelbeVik.Controls
{
    public class SimpleToast : ContentBase
    {
        private readonly SimpleAbsolute layout;
        private readonly ExtendedLabel textContent;

        private Func<FontStyle> _fontStyle;
        private Color _backColor = Color.Red;
        private Color _textColor = Color.White;
        private string _text;

        public string Text
        {
            get => _text;
            set
            {
                // Null or empty text is ignored, so the label keeps its previous text.
                if (string.IsNullOrEmpty(value)) return;
                _text = value;
                textContent.Text = _text;
            }
        }

        public Func<FontStyle> FontStyle
        {
            get => _fontStyle;
            set
            {
                // The label is only updated when a different provider delegate is assigned.
                if (_fontStyle != value)
                {
                    _fontStyle = value;
                    textContent.FontStyle = _fontStyle;
                }
            }
        }
        public Color TextColor
        {
            get => _textColor;
            set
            {
                _textColor = value;
                textContent.TextColor = _textColor;
            }
        }

        public Color BackColor
        {
            get => _backColor;
            set
            {
                _backColor = value;
                layout.BackgroundColor = _backColor;
            }
        }

        public static async Task ShowWarn(ContentView parent, string message, TimeSpan timeSpan)
        {
            var toast = Create(parent, message, Color.Red, Color.White);
            await AnimateToast(parent, toast, timeSpan);
        }

        public static async Task ShowInfo(ContentView parent, string message, TimeSpan timeSpan)
        {
            var toast = Create(parent, message, Color.DarkGray, Color.White);
            await AnimateToast(parent, toast, timeSpan);
        }

        private static async Task AnimateToast(ContentView parent, SimpleToast toast, TimeSpan timeSpan)
        {
            (parent.Content as Layout<View>)?.Children.Add(toast);
            await toast.FadeTo(1, (uint)(timeSpan.TotalMilliseconds / 2), Easing.CubicInOut);
            await toast.FadeTo(0, (uint)(timeSpan.TotalMilliseconds / 2), Easing.CubicInOut);
            (parent.Content as Layout<View>)?.Children.Remove(toast);
        }

        private SimpleToast()
        {
            layout = new SimpleAbsolute();
            textContent = new ExtendedLabel()
            {
                TextColor = TextColor
            };
            layout.Children.Add(textContent);
            layout.BackgroundColor = BackColor;
            Content = layout;
        }

        private static SimpleToast Create(ContentView parent, string message, Color backColor, Color textColor)
        {
            // Object initialisers run after the constructor, so these setters find the label and
            // band already built. Opacity starts at 0 so the toast stays hidden until the fade-in.
            return new SimpleToast()
            {
                BackColor = backColor,
                TextColor = textColor,
                Text = message,
                FontStyle = FontStyleProvider.FSLarger,
                Parent = parent,
                Opacity = 0
            };
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var requiredSize = textContent.MeasureText(width, height);
            // The label is centred horizontally and pushed down by half its own height inside the
            // band. The band is twice the text height and sits at the bottom of the toast.
            // Example: width 300, height 600 and text 100 by 20 put the label at x 100, y 10, and
            // the band at y 560 with height 40.
            textContent.Layout(new Rectangle(width / 2 - requiredSize.Width / 2, requiredSize.Height/2, width, requiredSize.Height));
            layout.Layout(new Rectangle(x, height - requiredSize.Height * 2, width, requiredSize.Height * 2));
        }
    }
}
