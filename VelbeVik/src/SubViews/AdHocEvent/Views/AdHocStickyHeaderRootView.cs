/*
 * Renders the ad hoc event landing content for AdHocEventContentViewModel: an image, a title bar,
 * a description and a documents section stacked in one absolute layout inside the base scroller.
 * When the binding context is set, it runs the view model's OnNavigatedTo if that has not started
 * yet and waits for it. It then copies the loaded texts, image path, documents title,
 * more-documents command and document rows into the controls. LayoutChildren stacks the parts on
 * small screens. On larger screens it centres the text over a full-size image, with the documents
 * section below it or pinned to the bottom.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.AdHocEvent.ViewModels;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.Documents;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;

namespace VelbeVik.SubViews.AdHocEvent.Views
{
    public class AdHocStickyHeaderRootView : BindableContextBase<AdHocEventContentViewModel>, IStickyHeaderContent
    {
        private readonly FocalImageButton _image;
        private readonly ExtendedLabel _description;
        private readonly ProductTitleBar _titleBar;
        private readonly SimpleAbsolute _mainLayout;
        private readonly StickyHeaderRootViewDocumentsSection _documentsSection;

        public AdHocStickyHeaderRootView()
        {
            Scroller = ScrollerBase;
            ScrollerStack = ScrollerStackBase;

            _mainLayout = new SimpleAbsolute { BackgroundColor = Colors.ControlsBackgroundColor() };
            ScrollerStackBase.Children.Add(_mainLayout);

            _image = new FocalImageButton { ScalingMode = ScalingModeKind.Fill };
            _mainLayout.Children.Add(_image);

            _titleBar = new ProductTitleBar(true)
            {
                BackgroundColor = Colors.ControlsBackgroundColor(),
                TopSpacing = GetTopSpacing
            };
            _mainLayout.Children.Add(_titleBar);

            _description = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard
            };
            _mainLayout.Children.Add(_description);

            // The documents section receives its rows as its binding context, not through a
            // property.
            _documentsSection = new StickyHeaderRootViewDocumentsSection("AdHocDocumentsSection");
            _mainLayout.Children.Add(_documentsSection);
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
                // Unchanged paths are skipped, and the image's AutomationId is taken from the view
                // once, giving "AdHocEventContentView_image" after binding.
                if (_image.ImagePath == value) return;

                _image.FocalPoint = AppConstants.GetFocalPoint(value);
                _image.ImagePath = value;
                if (_image.AutomationId == null)
                    _image.AutomationId = AutomationId + "_image";
            }
        }

        public ScrollView Scroller { get; }
        public BasicDynamicLayout ScrollerStack { get; set; }

        public void RefreshView()
        {
        }

        protected override async void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var context = BindingContext as AdHocEventContentViewModel;
            if (context == null)
                return;

            // The shown OnNavigatedTo does not read its argument. Because the model sets
            // IsInitialized before loading, a repeated binding context change skips a second load.
            if (!context.IsInitialized)
                await context.OnNavigatedTo(true);

            // Runs after the await, so the controls receive loaded values; ViewAutomationId is
            // assigned before ImagePath so that the image's derived id uses it.
            AutomationId = context.ViewAutomationId;
            _titleBar.Title = context.Title;
            _titleBar.Subtitle = context.Subtitle;
            _description.Text = context.Description;
            ImagePath = context.ImagePath;

            _documentsSection.Title = context.DocumentSectionTitle;
            _documentsSection.ShowMoreDocumentsCommand = context.ShowMoreDocumentsCommand;
            _documentsSection.BindingContext = context.DocumentItems;
            // Only a model that supplies a subtitle font changes the title bar's font and widens
            // the gap to twice StandardSpace.
            if (context.SubtitleFont != null)
            {
                _titleBar.SubtitleFontStyle = context.SubtitleFont;
                _titleBar.MarginBetweenTitleAndSubtitle = AppConstants.StandardSpace * 2;
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The header offset is the first child's LayoutHeight when that child is a
            // CustomBoxView, otherwise 0.
            var headerHeight = ScrollerStack.Children.Any() ? (ScrollerStack.Children[0] as CustomBoxView)?.LayoutHeight ?? 0 : 0;

            if (AppConstants.IsSmallScreen)
            {
                var titleSize = _titleBar.Measure(width, height, SafeArea).Request;
                var descriptionSize = _description.MeasureText(width - AppConstants.ContentMargin * 2 - SafeArea.HorizontalMargins, height);

                var imageHeight = height * 0.4;

                // Small screens: the image gets 40% of the height, and the title, the description,
                // a ContentMargin gap and the documents section follow downwards.
                var documentsSectionSize = _documentsSection.Measure(width - SafeArea.HorizontalMargins, height).Request;

                _mainLayout.Layout(new Rectangle(0, headerHeight, width, imageHeight + titleSize.Height + descriptionSize.Height + documentsSectionSize.Height + AppConstants.ContentMargin));

                _image.Layout(new Rectangle(0, 0, width, imageHeight));

                double y2 = imageHeight;
                _titleBar.Layout(new Rectangle(new Point(0, y2), titleSize));
                y2 += titleSize.Height;

                _description.Layout(new Rectangle(new Point(AppConstants.ContentMargin + SafeArea.Left, y2), descriptionSize));
                y2 += descriptionSize.Height + AppConstants.ContentMargin;

                _documentsSection.Layout(new Rectangle(new Point(SafeArea.Left, y2), documentsSectionSize));
                y2 += documentsSectionSize.Height;

                // y2 ends at the bottom of the documents section; the stack takes that or the
                // viewport height, whichever is larger, plus the header.
                ScrollerStack.Layout(new Rectangle(0, 0, width, Math.Max(y2, height) + headerHeight));
                ScrollerBase.Layout(new Rectangle(0, 0, width, height));
            }
            else
            {
                var titleSectionWidth = (double)Math.Round(0.64 * width) - SafeArea.HorizontalMargins;

                var titleSize = _titleBar.Measure(width - titleSectionWidth, height, SafeArea).Request;
                var descriptionSize = _description.Measure(width - titleSectionWidth - AppConstants.ContentMargin * 2, height).Request;
                // The documents section is measured at the full width, while the text gets only
                // the width left beside the 64% title section.
                var documentsSectionSize = _documentsSection.Measure(width, height).Request;

                // Centres the text block below the header, with ContentMargin as the lowest
                // offset.
                var y3 = (height - headerHeight - (titleSize.Height + descriptionSize.Height)) / 2;
                if (y3 < AppConstants.ContentMargin)
                    y3 = AppConstants.ContentMargin;

                // The total includes the documents section and two margins. If it is under the
                // viewport height, the layout is stretched to that height and the documents are
                // pinned to its bottom.
                var layoutHeight = y3 + headerHeight + titleSize.Height + descriptionSize.Height + documentsSectionSize.Height + 2 * AppConstants.ContentMargin;
                var fillLayoutParent = layoutHeight < height;
                if (fillLayoutParent)
                    layoutHeight = height;

                _mainLayout.Layout(new Rectangle(0, headerHeight, width, layoutHeight));

                _titleBar.Layout(new Rectangle(new Point(0, y3),
                    new Size(titleSize.Width, titleSize.Height + descriptionSize.Height + 2 * AppConstants.ContentMargin)));
                y3 += titleSize.Height;

                _description.Layout(new Rectangle(new Point(AppConstants.ContentMargin + SafeArea.Left, y3), descriptionSize));
                y3 += descriptionSize.Height + AppConstants.StandardSpace * 10;

                // Pinned case: layoutHeight 800, header 100 and documents 200 place the section at
                // 500, because layoutHeight counts the header while the main layout starts below
                // it. Otherwise the section follows the description after ten StandardSpace units.
                _documentsSection.Layout(new Rectangle(new Point(SafeArea.Left, fillLayoutParent ? (layoutHeight - headerHeight - documentsSectionSize.Height) : y3), documentsSectionSize));

                // The image fills the whole main layout as a backdrop, including the stretched
                // part.
                var imageRect = new Rectangle(0, 0, width, layoutHeight);
                _image.Layout(imageRect);

                ScrollerStack.Layout(new Rectangle(0, 0, width, layoutHeight + headerHeight));
                ScrollerBase.Layout(new Rectangle(0, 0, width, height + headerHeight));
            }
        }
    }
}
