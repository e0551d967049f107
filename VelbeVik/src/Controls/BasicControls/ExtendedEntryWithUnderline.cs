/*
 * Wraps an entry and a hidden error label in a drawable tile, and checks the entry's text against
 * a list of rules each time the text changes. A failing rule sets HasError and shows that rule's
 * message under the entry. Draw reads HasError to paint a red frame, and on platforms other than
 * Android it also paints a gray underline. Clear turns validation off while it resets the text, so
 * the reset cannot raise an error, and then removes any error that is shown.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Base;
using VelbeVik.Base.EntryValidation;
using VelbeVik.Controls.ControlsBase;
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace VelbeVik.Controls.BasicControls
{
    public class ExtendedEntryWithUnderline : TileButtonBase2, IValidable
    {
        readonly ExtendedEntry _entry;
        readonly ExtendedLabel _errorLabel;
        bool _hasError;

        /// <summary>
        /// The rule list starts empty, so Validate passes until rules are added. Validation is
        /// turned on last, so every later text change runs Validate, including a change made by
        /// setting Text.
        /// </summary>
        public ExtendedEntryWithUnderline()
        {
            _entry = new ExtendedEntry();
            _entry.TextChanged += OnTextChanged;
            _entry.Focused += OnFocused;
            Children.Add(_entry);
            _errorLabel = new ExtendedLabel { TextColor = Colors.Red, IsVisible = false };
            Children.Add(_errorLabel);
            ValidationRules = new List<IValidationRule>();
            EnableValidation = true;
        }

        public string Placeholder { get => _entry.Placeholder; set => _entry.Placeholder = value; }
        public double FontSize { get => _entry.FontSize; set => _entry.FontSize = value; }
        public bool HasBorder { get => _entry.HasBorder; set => _entry.HasBorder = value; }
        public override Color TextColor { get => _entry.TextColor; set => _entry.TextColor = value; }
        public Color PlaceholderTextColor { get =>_entry.PlaceholderColor; set => _entry.PlaceholderColor = value; }
        public FontAttributes FontAttributes { get => _entry.FontAttributes; set => _entry.FontAttributes = value; }
        public string Text { get => _entry.Text; set => _entry.Text = value; }
        public Keyboard Keyboard { get => _entry.Keyboard; set => _entry.Keyboard = value; }

        /// <summary>
        /// Rules run in list order, and Validate stops at the first rule that fails, so only that
        /// rule's message is shown.
        /// </summary>
        public IList<IValidationRule> ValidationRules { get; set; }

        public bool HasError
        {
            get => _hasError;
            // Invalidate and HasErrorChanged run only when the value flips, so repeated
            // validations with the same result neither redraw nor notify subscribers again.
            set
            {
                var oldValue = _hasError;
                _hasError = value;
                if (_hasError != oldValue)
                {
                    Invalidate();
                    HasErrorChanged?.Invoke(this, _hasError);
                }
            }
        }

        public event EventHandler<bool> HasErrorChanged;

        /// <summary>
        /// While this is false, OnTextChanged skips validation. Only Clear lowers it, and only
        /// around its own text assignment.
        /// </summary>
        private bool EnableValidation { get; set; }

        protected override bool IsDrawable => true;

        public void Clear(string defaultText = "")
        {
            // The text assignment below raises TextChanged and reaches OnTextChanged. With
            // validation off, the default text cannot fail a rule there, and the error is cleared
            // explicitly afterwards.
            EnableValidation = false;
            _entry.Text = defaultText;
            EnableValidation = true;
            ClearValidationError();
        }

        public bool Validate()
        {
            foreach (var validationRule in ValidationRules)
            {
                var result = validationRule.Validate(Text);

                if (!result.IsValid)
                {
                    // HasError is set before DisplayError, so the red frame is requested even when
                    // DisplayError throws for a rule with an empty message.
                    HasError = true;
                    DisplayError(validationRule.ErrorMessage);
                    
                    return false;
                }
            }
            // This point is reached only when every rule passes, which includes the case of an
            // empty rule list.
            ClearValidationError();
            return true;
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            // The canvas is cleared on each paint, so the underline and frame reflect only the
            // current HasError.
            canvas.Clear();

            if (Device.RuntimePlatform != Device.Android)
            {
                // The underline lies 4 scaled units below the entry's height and spans the entry's
                // width. It starts 4 units from the left, matching the layout inset.
                canvas.DrawLine(new SKPoint(ScaleDimension( 4), ScaleDimension(_entry.Height) + ScaleDimension(4)),
                                new SKPoint(ScaleDimension(4) + ScaleDimension(_entry.Width), ScaleDimension(_entry.Height) + ScaleDimension(4)),
                                new SKPaint
                                {
                                    Style = SKPaintStyle.Stroke,
                                    StrokeWidth = ScaleDimension(2),
                                    Color = Colors.Gray15.ToSKColor()
                                });
            }

            // On platforms other than Android the frame reaches 5 units past the entry's height,
            // so it encloses the underline drawn 4 units down. On Android it stops 2 units past
            // the entry's height.
            var yOffSet = Device.RuntimePlatform != Device.Android ? 5 : 0;

            if (HasError)
            {
                // DrawRect takes an origin and a size. Example: for an entry 200 wide and 40 tall
                // on iOS, the frame starts at (2,2) and measures 204 by 45 before scaling.
                canvas.DrawRect(ScaleDimension(2), ScaleDimension(2), ScaleDimension(_entry.Width) + ScaleDimension(4), ScaleDimension(_entry.Height) + ScaleDimension(yOffSet), new SKPaint { Style = SKPaintStyle.Stroke, StrokeWidth = ScaleDimension(2), Color = Colors.Red.ToSKColor() });
            }
        }


        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, Utilities.Layout.MeasureConstraint measureConstraint)
        {
            // This 4-unit inset is used on both axes, on the left and top of the
            // entry.
            int inset = 4; 
            var entryWidth = width - AppConstants.StandardSpace - inset;
            var r = _entry.Measure(entryWidth, height - AppConstants.StandardSpace);

            if (shouldLayout)
            {
                // The entry's bounds are one inset taller than its requested height, so the entry
                // plus its top inset occupies the requested height plus 8.
                _entry.Layout(GetBounds(inset, inset, entryWidth, r.Request.Height + inset));
                // The error label is placed directly under the entry.
                _errorLabel.Layout(GetBounds(_entry.X, inset + r.Request.Height + inset, width, 16));
            }

            // The returned height adds the error label's laid-out height to the measured entry.
            return new Size(width, r.Request.Height + inset + 16 + inset);
        }

        void DisplayError(string validationRuleErrorMessage)
        {
            // A null or empty message throws ArgumentNullException, so every rule in
            // ValidationRules needs a non-empty ErrorMessage.
            if (string.IsNullOrEmpty(validationRuleErrorMessage))
            {
                throw new ArgumentNullException(nameof(validationRuleErrorMessage));
            }

            _errorLabel.Text = validationRuleErrorMessage;
            _errorLabel.IsVisible = true;
          
        }

        void ClearValidationError()
        {
            // Going through HasError rather than the field fires HasErrorChanged and a redraw
            // whenever an error was showing.
            HasError = false;
            _errorLabel.Text = string.Empty;
            _errorLabel.IsVisible = false;           
        }

        void OnTextChanged(object sender, TextChangedEventArgs args)
        {
            // Validate's result is discarded here. Callers observe the outcome through HasError
            // and HasErrorChanged.
            if (EnableValidation)
            {
                Validate();
            }

        }

        void OnFocused(object s, FocusEventArgs e)
        {
            MakeDirty();
        }
    }
}
