/*
 * Renders one dashboard row for an event or a training: the start date, or a training icon when a
 * training has no date, sits to the left of a bold title, with an optional country line below.
 * Binding fills the labels and installs a tap command; events run their own ShowEventCommand, and
 * trainings open the training detail as a modal. Trainings that ask for it also get an extra
 * button that is reused across rebinds and shown at the right edge only when it fits. A border
 * line is drawn along the top edge of each row.
 */
using System;
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Other;
using VelbeVik.Controls.Trainings;
using VelbeVik.Base;
using VelbeVik.Navigator;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Events;
using VelbeVik.SubViews.Trainings;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.Dashboard
{
    public class DashboardGenericEventButton : TileButton2
    {
        /// <summary>
        /// Titles longer than this many characters are cut at the next full stop; see ClipText.
        /// </summary>
        private const int CharacterLimit = 100;
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly ExtendedLabel _startDate;
        private readonly ExtendedLabel _title;
        private readonly ExtendedLabel _countryName;
        private readonly IconButton _icon;
        private readonly INavigator _navigator;
        private TrainingAdditionalButton _extraButton;
        /// <summary>
        /// Set during binding and read by layout: it chooses whether the leading column is the icon
        /// or the date label.
        /// </summary>
        private bool _shouldLayoutIconInsteadOfDate;

        public DashboardGenericEventButton()
        {
            BackgroundColor = Color.Transparent;
            _userCurrentSettings = Resolver.Resolve<IUserCurrentSettings>();
            ClearAllViews();
            _startDate = new ExtendedLabel();
            _title = new ExtendedLabel()
            {
                Ellipsis = EllipsisMode.SingleLineEllipsis
            };
            _countryName = new ExtendedLabel();
            _navigator = Resolver.Resolve<INavigator>();

            _startDate.FontStyle = FontStyleProvider.FSTileSubtitle;
            _title.FontStyle = FontStyleProvider.FSTileSubtitle;
            _countryName.FontStyle = FontStyleProvider.FSTileSubtitle;

            Spacing = AppConstants.StandardSpace;
            _icon = new IconButton()
            {
                Icon = SvgImageProvider.TrainingIcon
            };
            Children.Add(_startDate);
            Children.Add(_title);
            Children.Add(_countryName);
            Children.Add(_icon);

            Init();
        }

        private void Init()
        {
            _startDate.FontAttributes = FontAttributes.Bold;
            _title.FontAttributes = FontAttributes.Bold;
        }

        public double Spacing { get; set; }

        protected override void OnBindingContextChanged()
        {
            // Contexts that are not IGenericEventViewItem leave the row unchanged.
            if (!(this.BindingContext is IGenericEventViewItem bindingContext))
                return;
            _title.Text = ClipText(bindingContext.Text);
            _countryName.Text = bindingContext.CountryName;
            // DateTime.MinValue means that no date is set, so the label is emptied instead of
            // showing a formatted minimum date.
            _startDate.Text = bindingContext.StartDate == DateTime.MinValue ? string.Empty : bindingContext.StartDate.DateTimeToConnectCultureInfoString(_userCurrentSettings.CultureInfo);

            Command = new DelegateCommand(ElementSelectedAction);
            // The extra button is dropped unless the new context is a training that wants it, so a
            // recycled row does not keep a button from an earlier item.
            if (_extraButton != null && !(this.BindingContext is TrainingViewItem trainingItem && trainingItem.ShouldShowAdditionalButton))
            {
                Children.Remove(_extraButton);
                _extraButton = null;
            }

            _shouldLayoutIconInsteadOfDate = false;
            _startDate.IsVisible = true;
            if (this.BindingContext is TrainingViewItem bindingContext1)
            {
                if (bindingContext1.ShouldShowAdditionalButton)
                {
                    if (_extraButton == null)
                    {
                        _extraButton = new TrainingAdditionalButton();
                    }

                    // The button may be reused from an earlier binding, so it is added to Children
                    // only if it is not already there.
                    if (Children.All(c => c != _extraButton))
                    {
                        Children.Add(_extraButton);
                    }

                    _extraButton.BindingContext = bindingContext1;
                    _extraButton.TapCommand = new DelegateCommand(ElementSelectedAction);
                }

                // Only trainings switch to the icon; other items always show the date.
                _shouldLayoutIconInsteadOfDate = bindingContext1.StartDate == DateTime.MinValue;
                _startDate.IsVisible = !_shouldLayoutIconInsteadOfDate;
            }
        }

        /// <summary>
        /// Cuts at the first full stop at or after index 100 and keeps the stop. For example, a
        /// 150-character title with a full stop at index 120 becomes its first 121 characters. Text
        /// that is null or no longer than 100 characters, or that has no full stop after index 100,
        /// is returned whole.
        /// </summary>
        private static string ClipText(string str)
        {
            if (str == null || str.Length <= CharacterLimit)
            {
                return str;
            }

            int sentenceEnd = str.IndexOf('.', CharacterLimit);
            if (sentenceEnd >= 0)
            {
                return str.Substring(0, sentenceEnd + 1);
            }
            return str;
        }

        /// <summary>
        /// Contexts that are neither an EventViewItem nor a TrainingViewItem make a tap do nothing.
        /// </summary>
        private void ElementSelectedAction()
        {
            if (this.BindingContext is EventViewItem eventViewItem)
                eventViewItem.ShowEventCommand.Execute(eventViewItem.Item);
            else if (this.BindingContext is TrainingViewItem bindingContext)
                _navigator.ShowModal(NavigationTypeKey.TrainingDetail, bindingContext.Item);
        }

        protected override Size OnGoodLayout(
            double width,
            double height,
            bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            double space = 2f * AppConstants.StandardSpace;
            var y = space;
            var startDateSize = _startDate.MeasureText(width, double.PositiveInfinity);
            Size? extraButtonSize = _extraButton?.Measure(width, double.PositiveInfinity).Request;
            // The title column gets whatever remains after two spacings, the leading icon or date
            // width and the extra button's width.
            var widthRequest =
                width - ((2.0 * space) + (_shouldLayoutIconInsteadOfDate ? _icon.Width : startDateSize.Width)) -
                (extraButtonSize?.Width ?? 0.0);
            var titleSize = _title.MeasureText(widthRequest, double.PositiveInfinity);
            var countryNameSize = _countryName.MeasureText(widthRequest, double.PositiveInfinity);
            var xPosition = (2.0 * space) + (_shouldLayoutIconInsteadOfDate ? _icon.Width : startDateSize.Width);

            // With a country line, the title sits at the top; without one, it is centred
            // vertically on the middle of the leading icon or date.
            if (!string.IsNullOrEmpty(_countryName.Text))
            {
                _title.Layout(GetBounds(xPosition, y, widthRequest, titleSize.Height));
                y += titleSize.Height;
                // xPosition is advanced by the title width here and subtracted again when the
                // country is placed, so the country line starts directly under the title.
                xPosition += titleSize.Width;
            }
            else
            {
                y += (_shouldLayoutIconInsteadOfDate ? _icon.Height : startDateSize.Height) / 2.0;
                _title.Layout(GetBounds(xPosition, y - (titleSize.Height / 2), titleSize.Width, titleSize.Height));
                y += titleSize.Height;
            }

            if (_shouldLayoutIconInsteadOfDate)
            {
                // A hidden date still gets a zero-sized layout, and the icon is centred vertically
                // on the title.
                _startDate.Layout(GetBounds(0, 0, 0, 0));
                _icon.Layout(GetBounds(space, _title.Bounds.Center.Y - _icon.Icon.ImageSize.Height / 2,
                    _icon.Icon.ImageSize.Width, _icon.Icon.ImageSize.Height));
            }
            else
            {
                _startDate.Layout(GetBounds(space, _title.Bounds.Y, startDateSize.Width, startDateSize.Height));
            }

            if (!string.IsNullOrEmpty(_countryName.Text))
            {
                // The country row is at least as tall as the leading column, so the icon or date
                // never extends past the row.
                var maxCountryHeight = Math.Max(countryNameSize.Height,
                    _shouldLayoutIconInsteadOfDate ? _icon.Height : startDateSize.Height);
                _countryName.Layout(GetBounds(
                    !string.IsNullOrEmpty(_countryName.Text) ? xPosition - titleSize.Width : xPosition, y, widthRequest,
                    maxCountryHeight));
                y += maxCountryHeight;
            }

            y += space;
            if (extraButtonSize == null)
            {
                return new Size(width, y);
            }

            // The extra button is shown only if the widest text, plus its x offset, plus the
            // button width, fits in the width. For example, x 60, text 150 and button 80 add up to
            // 290, which fits a width of 300. Otherwise the button is hidden and given zero
            // bounds.
            if (Math.Max(titleSize.Width, countryNameSize.Width) + (!string.IsNullOrEmpty(_countryName.Text) ? xPosition - titleSize.Width : xPosition) + extraButtonSize.Value.Width < width)
            {
                _extraButton.IsVisible = true;
                // The button is flush with the right edge and centred vertically in the row's
                // total height.
                _extraButton.Layout(GetBounds(width - extraButtonSize.Value.Width, (y - extraButtonSize.Value.Height) / 2,
                    extraButtonSize.Value.Width, extraButtonSize.Value.Height));
            }
            else
            {
                _extraButton.IsVisible = false;
                _extraButton.Layout(GetBounds(0, 0, 0, 0));
            }

            return new Size(width, y);
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            base.Draw(sender, e);

            var canvas = e.Surface.Canvas;

            // A line along the top edge in the border colour separates consecutive rows.
            canvas.DrawLine(e.Info.Rect.Left, e.Info.Rect.Top, e.Info.Rect.Right, e.Info.Rect.Top,
                SkiaSharpHelper.ToPaint(Colors.BorderColor().ToSKColor()));
        }
    }
}
