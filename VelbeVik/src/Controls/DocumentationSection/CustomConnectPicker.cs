/*
 * Wraps a SimplePicker in a drawn control that adds a clear button and a dropdown arrow. A bound
 * ItemsSource is stripped of nulls and handed to the picker, and an empty source disables it.
 * Choosing an item shows the clear button unless DisableRemoveSelectionButton is set, redraws, and
 * re-raises OnSelectedIndexChanged. In compact mode the control is sized to the selected text and
 * hidden while nothing is selected, and the picker ignores touches. On platforms other than iOS it
 * gets a background colour and a one-pixel border.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.DocumentationSection
{
    public class CustomConnectPicker : TileButtonBase2
    {
        /// <summary>
        /// The declared type is IEnumerable&lt;string&gt;, so a bound value may be any sequence of strings.
        /// </summary>
        public static BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<string>), typeof(CustomConnectPicker), default(IEnumerable<string>), BindingMode.OneWay, null, ItemsSourceChanged);

        /// <summary>
        /// Used only to measure the selected item's text for the compact width and SizeRequest.
        /// OnGoodLayout measures it but never lays it out.
        /// </summary>
        private readonly ExtendedLabel _measureText;
        private readonly SimplePicker _picker;
        private readonly IconButton _removeSelectionButton;
        private readonly ImageProxy _pickerIcon = SvgImageProvider.ExpandDownIcon;
        
        /// <summary>
        /// Natural size from the last layout: text width plus two clear-icon widths, by the picker
        /// height plus 2. Exposed through SizeRequest.
        /// </summary>
        private Size _sizeRequest;
        private bool _isCompact;

        public CustomConnectPicker()
        {
            ClearAllViews();
            BackgroundColor = Device.RuntimePlatform != Device.iOS ? Colors.CustomConnectPickerBackgroundColor() : Color.Transparent;

            _measureText = new ExtendedLabel()
            {
                FontStyle = FontStyleProvider.FSIconBold
            };

            Children.Add(_measureText);

            _picker = new SimplePicker
            {
                BackgroundColor = Color.Transparent,
                FontStyle = FontStyleProvider.FSIconBold
            };

            _picker.SelectedIndexChanged += PickerOnSelectedIndexChanged;
            
            Children.Add(_picker);

            _removeSelectionButton = new IconButton()
            {
                Icon = SvgImageProvider.UnselectedPicker,
                IsVisible = false,
                Command = new DelegateCommand(() => RemoveSelection())
            };

            Children.Add(_removeSelectionButton);
        }

        protected override bool IsDrawable => true;

        public void RemoveSelection()
        {
            _picker.SelectedIndex = -1;
            _removeSelectionButton.IsVisible = false;
            if (_isCompact == true)
            {
                // Compact mode shows the control only while something is selected, so clearing the
                // selection hides it entirely.
                base.IsVisible = false;
                this.MakeDirty(); 
            }
        }

        /// <summary>
        /// Keeps the picker and the base control in step. IsEnabledCore reads the base value,
        /// because ItemsSourceChanged may force the picker's own flag to false.
        /// </summary>
        public override bool IsEnabled
        {
            get => _picker.IsEnabled;
            set
            {
                _picker.IsEnabled = value;
                base.IsEnabled = value;
            }
        }

        private bool IsEnabledCore => base.IsEnabled;

        public bool IsBusy => _picker.IsBusy;

        public string HintText
        {
            set { _picker.HintText = value; }
        }

        public bool IsCompact
        {
            get { return _isCompact; }
            set
            {
                if (_isCompact != value)
                {
                    _isCompact = value;
                    // In compact mode the control stays visible only while an item is selected.
                    // ForceLayout recomputes the width for the new mode.
                    this.IsVisible = _isCompact ? _picker.SelectedIndex != -1 : true;
                    _picker.InputTransparent = _isCompact;
                    this.MakeDirty();
                    this.ForceLayout();
                }
            }
        }

        public bool DisableRemoveSelectionButton { get; set; }
        public int SelectedIndex
        {
            get => _picker.SelectedIndex;
            set => _picker.SelectedIndex = value;
        }

        private void PickerOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            // The clear button shows after an index change only while an item is selected.
            _removeSelectionButton.IsVisible = !DisableRemoveSelectionButton && _picker.SelectedIndex != -1;
            Invalidate();
            OnSelectedIndexChanged?.Invoke(sender, eventArgs);
        }

        public event EventHandler OnSelectedIndexChanged;


        public IEnumerable<string> ItemsSource
        {
            get => (IEnumerable<string>) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
        
        private static void ItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var customPicker = bindable as CustomConnectPicker;
            // If the bound value is already a List<string>, that same list has its nulls removed
            // in place. Any other sequence is copied with ToList first.
            var list = newValue as List<string> ?? (newValue as IEnumerable<string>)?.ToList();
            if (list != null)
            {
                if (customPicker?._picker != null)
                {
                    list.RemoveAll(value => value == null);
                    customPicker._picker.ItemsSource = list;
                    // An empty source disables the picker. A later non-empty source restores the
                    // control's own enabled state.
                    if (!list.Any())
                    {
                        customPicker._picker.IsEnabled = false;
                    }
                    else
                    {
                        customPicker._picker.IsEnabled = customPicker.IsEnabledCore;
                    }
                }
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            // The text is empty when the picker has no source, and null when nothing is selected.
            _measureText.Text = _picker.ItemsSource != null ? _picker.SelectedItem?.ToString() : string.Empty;
            var measuredText = _measureText.Measure(width, double.PositiveInfinity).Request;

            var pickerSize = _picker.Measure(double.PositiveInfinity, double.PositiveInfinity).Request;

            // Makes the row at least 4 units taller than the clear icon, so the button fits with a
            // margin.
            pickerSize.Height = Math.Max(pickerSize.Height,
                _removeSelectionButton.Icon.ImageSize.Height + 4);


            var currentHeight = 0.0;

            if (IsCompact)
            {
                // Compact width fits the selected text plus room for the icons. Example: text 60
                // wide and icon 16 give 60 + 32 + 5 = 97.
                width = measuredText.Width + 2 * _removeSelectionButton.Icon.ImageSize.Width + 5;
            }

            if (shouldLayout)
            {
                // The picker is inset by 1 at the left and top, leaving room for the border drawn
                // in Draw.
                _picker.Layout(GetBounds(1, 1, width - 2.5, height - 2));
            }

            // Positioned from the current Width rather than the width argument, 2 units in from
            // the right edge. It is centred on the picker height.
            var removeSelctionArea = GetBounds(Width - _removeSelectionButton.Icon.ImageSize.Width - 2,
                (pickerSize.Height - _removeSelectionButton.Icon.ImageSize.Height) / 2,
                    _removeSelectionButton.Icon.ImageSize.Width, _removeSelectionButton.Icon.ImageSize.Height);

            if (!DisableRemoveSelectionButton)
            {
                _removeSelectionButton.Layout(removeSelctionArea);
            }

            // The extra 2 matches the 1-unit inset above and below the picker.
            currentHeight += pickerSize.Height + 2;

            this._sizeRequest = new Size(measuredText.Width + 2 * _removeSelectionButton.Icon.ImageSize.Width, currentHeight);
            return new Size(width, currentHeight);
        }

        public Size SizeRequest => _sizeRequest;

        public Func<FontStyle> FontStyle
        {
            set
            {
                _measureText.FontStyle = value;
                _picker.FontStyle = value;
            }
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            
            canvas.Clear();

            // The arrow and the clear button share the right edge, so the arrow is drawn only
            // while the button is hidden.
            if (!_removeSelectionButton.IsVisible)
            {
                _pickerIcon.DrawIcon(canvas, true, new SKPoint((float)Width - _pickerIcon.ImageSize.Width, (float)(Height - _pickerIcon.ImageSize.Height) / 2));
            }
            
            if (Device.RuntimePlatform != Device.iOS)
            {
                var roundRect = new SKPath();
                roundRect.MoveTo(e.Info.Rect.Left, e.Info.Rect.Top);
                // Ending at Right − 1 and Bottom − 1 keeps the 1-pixel stroke inside the surface.
                roundRect.LineTo(e.Info.Rect.Right - 1, e.Info.Rect.Top);
                roundRect.LineTo(e.Info.Rect.Right - 1, e.Info.Rect.Bottom - 1);
                roundRect.LineTo(e.Info.Rect.Left, e.Info.Rect.Bottom - 1);
                roundRect.Close();
                e.Surface.Canvas.DrawPath(roundRect, Colors.BorderColor().ToSKColor().ToPaint(SKPaintStyle.Stroke, 1));
            }
        }
    }
}
