/*
 * Stacks a title label over a full-width text entry and, when the field is marked required, paints
 * a small red dot just right of the title. Entry properties and the TextChanged event pass
 * straight through to the wrapped Entry. OnGoodLayout measures both children and positions them
 * only on a layout pass; the height it returns is title height plus one standard space plus entry
 * height.
 */
using System;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Size = Xamarin.Forms.Size;

namespace VelbeVik.Controls.BasicControls
{
    public class LabelledEntry : TileButtonBase2
    {
        /// <summary>
        /// Diameter of the required dot in unscaled layout units; layout also keeps this width free
        /// beside the title.
        /// </summary>
        private const double StarSize = 5;

        private readonly Entry _entry;

        private bool _isRequired;

        public LabelledEntry()
        {
            _entry = new Entry {Keyboard = Keyboard.Default};
            _entry.BackgroundColor = AppConstants.ColorWhite;
            Children.Add(_entry);
        }

        public Func<FontStyle> FontStyle {
            get { return TitleLabel.FontStyle; }
            set { TitleLabel.FontStyle = value; }
        }

        public Keyboard Keyboard {
            get { return _entry.Keyboard; }
            set { _entry.Keyboard = value; }
        }

        public string EntryText
        {
            get { return _entry.Text; }
            set { _entry.Text = value; }
        }

        public event EventHandler<TextChangedEventArgs> TextChanged
        {
            add { _entry.TextChanged += value; }
            remove { _entry.TextChanged -= value; }
        }

        public bool IsRequired {
            get { return _isRequired; }
            set {
                _isRequired = value;
                // Redraws at once, because only Draw reads this flag.
                Invalidate();
            }
        }
        
        public bool IsPassword {
            get { return _entry.IsPassword; }
            set { _entry.IsPassword = value; }
        }

        public bool EditingEnabled {
            get { return _entry.IsEnabled; }
            set {
                _entry.IsEnabled = value;
                // Switches TextColor to grey while editing is disabled and back to black when it
                // is enabled.
                TextColor = value ? AppConstants.ColorBlack : AppConstants.ColorGrey03;
            }
        }

        protected override bool IsDrawable => true;

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            // Clearing first means a dot left from an earlier frame is gone once IsRequired turns
            // off.
            canvas.Clear();
            base.Draw(sender, e);
            if (!IsRequired)
                return;
            var w = ScaleDimension(StarSize);
            // The dot starts half a standard space past the title's right edge at the top, with
            // values converted by ScaleDimension.
            var startX = ScaleDimension(TitleLabel.X + TitleLabel.Width + AppConstants.StandardSpace / 2);
            var bounds = new SKRect(startX, 0, startX + w, w);
            canvas.DrawOval(bounds, AppConstants.ColorDravevioRed.ToSKColor().ToPaint());
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            Utilities.Layout.MeasureConstraint measureConstraint)
        {
            // Title width leaves room for the dot and its gap; for example, width 200 with
            // StandardSpace 10 gives 200 - 5 - 5 = 190.
            var titleRequest = TitleLabel.MeasureText(width - StarSize - AppConstants.StandardSpace / 2, double.PositiveInfinity);
            var entryRequest = _entry.Measure(width, double.PositiveInfinity).Request;

            double y = 0;

            // When shouldLayout is false this is only a measure pass, so sizes are computed but no
            // child is moved.
            if (shouldLayout)
                TitleLabel.Layout(GetBounds(0, 0, titleRequest.Width, titleRequest.Height));
            y += titleRequest.Height + AppConstants.StandardSpace;

            if (shouldLayout)
                _entry.Layout(GetBounds(0, y, width, entryRequest.Height));
            y += entryRequest.Height;

            return new Size(width, y);
        }
    }
}
