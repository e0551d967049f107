/*
 * Favourites tile: a header title, an optional info banner, and one ExclusiveButton per non-null
 * bound item, stacked inside a bordered box. OnBindingContextChanged shows or removes the banner
 * from BannerVisible and UserLogged, so both flags must be set before the binding context changes;
 * it then rebuilds the buttons. OnGoodLayout records the box's top, middle and bottom edges in
 * fields. Draw reads those fields to paint the border, its background fill and a divider line, so
 * drawing reflects the last layout.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Application;
using VelbeVik.SubViews.Dashboard;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace VelbeVik.Controls.Dashboard
{
    public class ExclusivesView : TileButton2
    {
        private const double _standardMargin = 1.0;

        /// <summary>
        /// Mirrors the ExclusiveButton children in order and is rebuilt together with them in
        /// PopulateItemsList.
        /// </summary>
        private readonly List<ExclusiveButton> _buttons;
        private readonly MoreElementsInfoView _moreElementsInfoView;

        /// <summary>
        /// Box edges in layout units, written by OnGoodLayout and scaled to pixels in Draw.
        /// </summary>
        private double _borderTop;
        private double _borderBottom;
        private double _borderMiddle;

        public ExclusivesView()
        {
            _buttons = new List<ExclusiveButton>();

            TitleLabel.FontStyle = FontStyleProvider.FSHeader;

            _moreElementsInfoView = new MoreElementsInfoView
            {
                AutomationId = "FavoritesMoreElementsLabel"
            };

            TitleLabel.Text = "Dashboard_Favourites".Localize();
        }

        public bool BannerVisible { get; set; }

        public bool UserLogged { get; set; }

        public DelegateCommand MoreElementsInfoViewCommand
        {
            set => _moreElementsInfoView.SetCommand(value);
        }

        protected override void OnBindingContextChanged()
        {
            if (BannerVisible)
            {
                // The check keeps the banner from being added twice when the context changes
                // repeatedly.
                if (!Children.Any(c => c is MoreElementsInfoView))
                {
                    Children.Add(_moreElementsInfoView);
                }

                // The banner asks the user to log in when UserLogged is false.
                _moreElementsInfoView.Label = UserLogged ? "Dashboard_MoreExclusivesInfo".Localize() : "Dashboard_ExclusivesLoginRequired".Localize();
                _moreElementsInfoView.UserLogged = UserLogged;
            }
            else if (Children.Any(c => c is MoreElementsInfoView))
            {
                Children.Remove(_moreElementsInfoView);
            }

            // Any other context still updates the banner but keeps the existing buttons.
            if (!(BindingContext is IEnumerable<DashboardExclusiveItemModel> items))
            {
                return;
            }

            PopulateItemsList(items);
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            SKRectI dirtyRect = e.Info.Rect;
            var canvas = e.Surface.Canvas;

            // Clears the whole surface, then paints the border colour over the box. It then paints
            // the background colour over the rectangle RectBorder derives from it with
            // _standardMargin, which leaves a border frame.
            canvas.Clear();

            SKRect topBorder = new SKRect(0, ScaleDimension(_borderTop), dirtyRect.Right, ScaleDimension(_borderBottom));
            SKRect topBorderInner = topBorder.RectBorder((float)_standardMargin);
            canvas.DrawRect(topBorder, Colors.BorderColor().ToSKColor().ToPaint());
            canvas.DrawRect(topBorderInner, Colors.BackgroundColor().ToSKColor().ToPaint());

            // The divider between banner and buttons is drawn only when there are at least two
            // buttons.
            if ((Math.Abs(_borderMiddle - _borderBottom) > 0) && _buttons.Count > 1)
            {
                canvas.DrawLine(new SKPoint(dirtyRect.Left, ScaleDimension(_borderMiddle)),
                    new SKPoint(dirtyRect.Right, ScaleDimension(_borderMiddle)), Colors.BorderColor().ToSKColor().ToPaint());
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double top = 0;

            var text = TitleLabel.MeasureText(width);
            TitleLabel.Layout(GetBounds(0, AppConstants.StandardSpace, text.Width, text.Height));
            // The title sits StandardSpace from the top with StandardSpace below it, and the box
            // starts there.
            top += text.Height + 2 * AppConstants.StandardSpace;

            _borderTop = top;

            if (BannerVisible)
            {
                _moreElementsInfoView.IsVisible = true;

                var request = _moreElementsInfoView.Measure(width, double.PositiveInfinity).Request;

                _moreElementsInfoView.Layout(GetBounds(0, top, request.Width, request.Height));

                top += request.Height;
            }
            else
            {
                _moreElementsInfoView.IsVisible = false;
            }

            if (_buttons.Any())
            {
                // A half-unit gap follows the banner, or a full unit when there is none, before
                // the first button.
                top += BannerVisible ? 0.5 : 1.0;
            }

            // The divider sits one unit above the first button.
            _borderMiddle = top - 1.0;

            foreach (var button in _buttons)
            {
                var request = button.Measure(width, height).Request;

                // Buttons start at x 1 and are 3 units narrower than requested, so they sit within
                // the box edges.
                button.Layout(GetBounds(1, top, request.Width - 3, request.Height));

                top += request.Height;
            }

            // The box bottom is 2 units below the last button, and the returned height adds a
            // further 1.5 StandardSpace.
            _borderBottom = top + 2;
            top += 1.5 * AppConstants.StandardSpace;

            return new Size(width, top);
        }

        private void PopulateItemsList(IEnumerable<DashboardExclusiveItemModel> items)
        {
            // Each list is copied before removal so that Children and _buttons are not changed
            // while being enumerated.
            Children.Where(c => c is ExclusiveButton).ToList().ForEach(b => Children.Remove(b));

            _buttons.ToList().ForEach(b => _buttons.Remove(b));

            var i = 1;
            // Null models are skipped, so AutomationIds run Favorite_1, Favorite_2 and so on over
            // the non-null items only.
            foreach (var item in items.Where(model => model != null).ToList())
            {
                var b = new ExclusiveButton
                {
                    BindingContext = item,
                    AutomationId = $"Favorite_{i++}"
                };
                _buttons.Add(b);
                Children.Add(b);
            }
        }
    }
}
