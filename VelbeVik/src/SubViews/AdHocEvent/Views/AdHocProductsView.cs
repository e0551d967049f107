/*
 * Lays out an ad hoc product page inside the scroller supplied by the base class: a focal-point
 * image, a ProductTitleBar and a description label in one absolute layout. When the binding
 * context changes, the view copies title, subtitle, description and image path from
 * AdHocProductsViewModel. It then positions the parts itself, stacked vertically on small screens
 * or as text over a full-size image on larger ones.
 */
using System;
using Xamarin.Forms;
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.AdHocEvent.ViewModels;
using System.Linq;
using VelbeVik.Base.GenericView;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;

namespace VelbeVik.SubViews.AdHocEvent.Views
{
    public class AdHocProductsView : BindableContextBase<AdHocProductsViewModel>, IStickyHeaderContent
    {
        private readonly FocalImageButton _image;
        private readonly ExtendedLabel _description;
        private readonly ProductTitleBar _titleBar;
        private readonly SimpleAbsolute _mainLayout;

        public AdHocProductsView()
        {
            // IStickyHeaderContent callers get the base class's scroll view and stack through
            // these properties.
            Scroller = ScrollerBase;
            ScrollerStack = ScrollerStackBase;

            _mainLayout = new SimpleAbsolute();
            ScrollerStackBase.Children.Add(_mainLayout);

            // Added first, so the image sits beneath the title bar and description added after it.
            _image = new FocalImageButton
            {
                ScalingMode = ScalingModeKind.Fill
            };
            _mainLayout.Children.Add(_image);

            _titleBar = new ProductTitleBar(true)
            {
                BackgroundColor = Colors.BackgroundColor(),
                TopSpacing = GetTopSpacing
            };
            _mainLayout.Children.Add(_titleBar);

            _description = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard
            };
            _mainLayout.Children.Add(_description);
        }

        private double GetTopSpacing()
        {
            return AppConstants.ContentMargin;
        }

        public string ImagePath
        {
            get => _image.ImagePath;
            set
            {
                // Unchanged paths are skipped, and the focal point is set before the path. The
                // image's AutomationId is derived once from the view's, so after binding it
                // becomes "AdHocProductsView_image".
                if (_image.ImagePath == value) return;

                _image.FocalPoint = AppConstants.GetFocalPoint(value);
                _image.ImagePath = value;
                if (_image.AutomationId == null)
                    _image.AutomationId = AutomationId + "_image";
            }
        }

        public string Title
        {
            get => _titleBar.Title;
            set => _titleBar.Title = value;
        }

        public string Subtitle
        {
            get => _titleBar.Subtitle;
            set => _titleBar.Subtitle = value;
        }

        public string Description
        {
            get => _description.Text;
            set => _description.Text = value;
        }

        public ScrollView Scroller { get; }
        public BasicDynamicLayout ScrollerStack { get; set; }

        public void RefreshView()
        {
        }

        protected override void OnBindingContextChanged()
        {
            if (!(BindingContext is AdHocProductsViewModel context)) return;
            // Set before ImagePath so that the image's derived AutomationId picks up this value.
            AutomationId = "AdHocProductsView";
            Title = context.Title;
            Subtitle = context.Subtitle;
            Description = context.Description;
            ImagePath = context.ImagePath;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The header offset is the LayoutHeight of the stack's first child when that child is
            // a CustomBoxView, otherwise 0; the main layout starts below it.
            var headerHeight = ScrollerStack.Children.Any() ? (ScrollerStack.Children[0] as CustomBoxView)?.LayoutHeight ?? 0 : 0;

            if (AppConstants.IsSmallScreen)
            {
                var titleSize = _titleBar.Measure(width, height, SafeArea).Request;
                var descriptionSize = _description.MeasureText(width - AppConstants.ContentMargin * 2 - SafeArea.HorizontalMargins, height);

                // Small screens: the image takes 40% of the height (600 gives 240), and the title
                // bar and description follow directly below it.
                var imageHeight = height * 0.4;

                _mainLayout.Layout(new Rectangle(0, headerHeight, width, imageHeight + titleSize.Height + descriptionSize.Height + AppConstants.ContentMargin));

                _image.Layout(new Rectangle(0, 0, width, imageHeight));
                double y2 = imageHeight;
                _titleBar.Layout(new Rectangle(new Point(0, y2), titleSize));
                y2 += titleSize.Height;

                _description.Layout(new Rectangle(new Point(AppConstants.ContentMargin + SafeArea.Left, y2), descriptionSize));

                // The stack is at least as tall as the viewport, so short content still fills the
                // scroller.
                ScrollerStack.Layout(new Rectangle(0, 0, width, Math.Max(height, headerHeight + imageHeight + titleSize.Height + descriptionSize.Height + AppConstants.ContentMargin)));
                ScrollerBase.Layout(new Rectangle(0, 0, width, height));
            }
            else
            {
                // Larger screens: a width of 1000 with no side margins gives 640, and the title
                // and description are measured in the remaining 360.
                var titleSectionWidth = (double)Math.Round(0.64 * width) - SafeArea.HorizontalMargins;

                var titleSize = _titleBar.Measure(width - titleSectionWidth, height, SafeArea).Request;
                var descriptionSize = _description.Measure(width - titleSectionWidth - AppConstants.ContentMargin * 2, height).Request;

                // Centres the text block below the header. Height 800, header 100, title 150 and
                // description 250 give y3 150; values under ContentMargin are raised to it.
                var y3 = (height - headerHeight - (titleSize.Height + descriptionSize.Height)) / 2;
                if (y3 < AppConstants.ContentMargin)
                    y3 = AppConstants.ContentMargin;

                var layoutHeight = y3 + headerHeight + titleSize.Height + descriptionSize.Height + AppConstants.ContentMargin;
                if (layoutHeight < height)
                    layoutHeight = height;

                _mainLayout.Layout(new Rectangle(0, headerHeight, width, layoutHeight));

                // The title bar's height also covers the description and two margins, so its
                // background sits behind the description text.
                _titleBar.Layout(new Rectangle(new Point(0, y3), new Size(titleSize.Width, titleSize.Height + descriptionSize.Height + 2 * AppConstants.ContentMargin)));
                y3 += titleSize.Height;

                _description.Layout(new Rectangle(new Point(AppConstants.ContentMargin + SafeArea.Left, y3), descriptionSize));

                // The image spans the whole main layout as a backdrop behind the text.
                var imageRect = new Rectangle(0, 0, width, layoutHeight);
                _image.Layout(imageRect);

                ScrollerStack.Layout(new Rectangle(0, 0, width, layoutHeight + headerHeight));
                // The scroller gets the header height on top of the viewport height.
                ScrollerBase.Layout(new Rectangle(0, 0, width, height + headerHeight));
            }
        }
    }
}
