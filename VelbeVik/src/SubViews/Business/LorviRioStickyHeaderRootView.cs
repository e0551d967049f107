/*
 * Lays out the LorviRio landing page inside a scroll view: a header image, a title bar, a
 * description label and a documents section, all placed in one absolute layout. On binding, it
 * copies text, image, documents and commands out of a BusinessContentViewModel into these controls
 * once. LayoutChildren positions them by hand in one of two ways. On small screens it stacks
 * everything vertically. On other screens the image fills the whole content height, with the title
 * and description centred in a side column and the documents section below them.
 */
using System.Linq;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.Documents;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Business
{
    /// <summary>
    /// LorviRioStickyHeaderRootView.
    /// </summary>
    public class LorviRioStickyHeaderRootView : BindableContextBase<BusinessContentViewModel>, IStickyHeaderContent
    {
        private readonly FocalImageButton _image;
        private readonly ExtendedLabel _description;
        private readonly ProductTitleBar _titleBar;
        private readonly SimpleAbsolute _mainLayout;
        private readonly StickyHeaderRootViewDocumentsSection _documentsSection;

        public LorviRioStickyHeaderRootView()
        {
            // The scroller properties expose the base class's scroll view and stack so
            // IStickyHeaderContent callers reach the same instances.
            Scroller = ScrollerBase;
            ScrollerStack = ScrollerStackBase;

            // Children are added to _mainLayout in this order: image first, then title bar,
            // description and documents section. LayoutChildren gives each of them its own
            // rectangle.
            _mainLayout = new SimpleAbsolute();
            ScrollerStackBase.Children.Add(_mainLayout);

            _image = new FocalImageButton { ScalingMode = ScalingModeKind.Fill };
            _mainLayout.Children.Add(_image);

            // TopSpacing is passed as a delegate, so the title bar asks for ContentMargin whenever
            // it needs the value.
            _titleBar = new ProductTitleBar(true){ BackgroundColor = Colors.ControlsBackgroundColor(), TopSpacing = GetTopSpacing };
            _mainLayout.Children.Add(_titleBar);

            _description = new ExtendedLabel { FontStyle =  FontStyleProvider.FSStandard };
            _mainLayout.Children.Add(_description);

            _documentsSection = new StickyHeaderRootViewDocumentsSection("LorviRioDocumentsSection");
            _mainLayout.Children.Add(_documentsSection);
        }

        private double GetTopSpacing()
        {
            return AppConstants.ContentMargin;
        }

        /// <summary>
        /// Gets or sets the image path.
        /// </summary>
        /// <value>The image path.</value>
        public string ImagePath
        {
            get => _image.ImagePath;
            set
            {
                // An unchanged path returns early, so the focal point is not recomputed.
                if (_image.ImagePath == value)
                    return;

                // The focal point is derived from the new path and assigned before the path
                // itself.
                _image.FocalPoint = AppConstants.GetFocalPoint(value);
                _image.ImagePath = value;

                // The image's AutomationId is set once, from the view's AutomationId at that
                // moment. Because binding sets AutomationId first, the result is
                // "OurBusinessContentView_image".
                if (_image.AutomationId == null)
                {
                    _image.AutomationId = AutomationId + "_image";
                }
            }
        }

        /// <summary>
        /// Gets the scroller.
        /// </summary>
        /// <value>The scroller.</value>
        public ScrollView Scroller { get; }

        /// <summary>
        /// Gets the scroller children.
        /// </summary>
        /// <value>The scroller stack.</value>
        public BasicDynamicLayout ScrollerStack { get; set; }

        /// <inheritdoc />
        public void RefreshView()
        {

        }

        /// <inheritdoc />
        protected override async void OnBindingContextChanged()
        {
            // Only a BusinessContentViewModel context is handled; other contexts leave the
            // controls untouched.
            base.OnBindingContextChanged();

            var context = BindingContext as BusinessContentViewModel;
            if (context == null)
                return;

            // Awaits OnNavigatedTo when the view model is not initialized yet, then copies its
            // values.
            if (!context.IsInitialized)
            {
                await context.OnNavigatedTo(true);
            }

            // Values are copied here rather than bound, so later changes to these view-model
            // properties are not picked up by this code.
            AutomationId = context.ViewAutomationId;
            _titleBar.Title = context.Title;
            _titleBar.Subtitle = context.Subtitle;
            _description.Text = context.Description;
            ImagePath = context.ImagePath;
            _documentsSection.Title = context.DocumentSectionTitle;
            _documentsSection.ShowMoreDocumentsCommand = context.ShowMoreDocumentsCommand;
            // The documents section gets DocumentItems as its binding context, which is null when
            // no documents were loaded.
            _documentsSection.BindingContext = context.DocumentItems;
            // The subtitle font and wider title spacing are applied only when the view model
            // supplies a font. OnNavigatedTo always sets one on its success path.
            if (context.SubtitleFont != null)
            {
                _titleBar.SubtitleFontStyle = context.SubtitleFont;
                _titleBar.MarginBetweenTitleAndSubtitle = AppConstants.StandardSpace * 2;
            }
        }

        /// <inheritdoc />
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // When the stack's first child is a CustomBoxView, its LayoutHeight pushes the main
            // layout down by that amount; otherwise the offset is 0.
            var box = ScrollerStack.Children.Any() ? ScrollerStack.Children[0] as CustomBoxView : null;
            var translationY = box?.LayoutHeight ?? 0;

            double curY;

            // Small-screen path: image, title bar, description and documents are stacked top to
            // bottom.
            if (AppConstants.IsSmallScreen)
            {
                var size = _titleBar.Measure(width, height, SafeArea).Request;
                var textSize = _description.MeasureText(width - AppConstants.ContentMargin * 2 - SafeArea.HorizontalMargins, height);

                // The image takes 40% of the height. For example, a height of 700 gives a 280-high
                // image, with the title bar directly below at y = 280.
                var imageHeight = height * 0.4;

                var documentSectionSize = _documentsSection.Measure(width - SafeArea.HorizontalMargins, height).Request;

                // The main layout's height is the sum of the stacked parts plus one ContentMargin,
                // which is the gap after the description.
                _mainLayout.Layout(new Rectangle(0, translationY, width, imageHeight + size.Height + textSize.Height + documentSectionSize.Height + AppConstants.ContentMargin));

                _image.Layout(new Rectangle(0, 0, width, imageHeight));
                curY = imageHeight;
                _titleBar.Layout(new Rectangle(new Point(0, curY), size));
                curY += size.Height;
                _description.Layout(new Rectangle(new Point(AppConstants.ContentMargin + SafeArea.Left, curY), textSize));
                curY += textSize.Height + AppConstants.ContentMargin;
                _documentsSection.Layout(new Rectangle(new Point(SafeArea.Left, curY), documentSectionSize));
                curY += documentSectionSize.Height;

                // The stack is at least one screen tall even when the content is shorter.
                ScrollerStack.Layout(new Rectangle(0, 0, width, System.Math.Max(curY, height) + translationY));
                ScrollerBase.Layout(new Rectangle(0, 0, width, height));
                return;
            }

            // For example, with a width of 1000 and no safe-area margins, the image width is 640,
            // leaving 360 for the title bar and description column.
            var imageWidth = System.Math.Round(width * 0.64) - SafeArea.HorizontalMargins;

            var titleBarSize = _titleBar.Measure(width - imageWidth, height, SafeArea).Request;
            var stackRequiredSize = _description.Measure(width - imageWidth - AppConstants.ContentMargin * 2, height).Request;
            var documentsSectionSize = _documentsSection.Measure(width, height).Request;

            // This centres the title and description vertically within the height left after
            // translationY. For example, with height 800, translationY 0, title 100 and
            // description 200, the result is (800 - 300) / 2 = 250.
            curY = (height - translationY - (titleBarSize.Height + stackRequiredSize.Height)) / 2;

            // When the content is taller than the view, the centred start would be negative, so it
            // is clamped to ContentMargin.
            if (curY < AppConstants.ContentMargin)
            {
                curY = AppConstants.ContentMargin;
            }

            // With curY 250, a title of 100, a description of 200, documents of 300 and a
            // ContentMargin of 20, the content height is 890.
            var contentHeight = curY + translationY + titleBarSize.Height + stackRequiredSize.Height + documentsSectionSize.Height + 2 * AppConstants.ContentMargin;
            // When content is shorter than the view, the height is raised to the view height and
            // the documents section is pinned to the bottom.
            var adjustedDocumentsSection = contentHeight < height;
            if (adjustedDocumentsSection)
                contentHeight = height;

            _mainLayout.Layout(new Rectangle(0, translationY, width, contentHeight));

            // The title bar's height is extended by the description height and two margins, so its
            // background spans behind the description.
            _titleBar.Layout(new Rectangle(new Point(0, curY), new Size(titleBarSize.Width, titleBarSize.Height + stackRequiredSize.Height + 2 * AppConstants.ContentMargin)));
            curY += titleBarSize.Height;
            _description.Layout(new Rectangle(new Point(AppConstants.ContentMargin + SafeArea.Left, curY), stackRequiredSize));
            curY += stackRequiredSize.Height + AppConstants.StandardSpace * 10;

            // In the pinned case the section's bottom meets contentHeight. For example, with
            // height 800, translationY 0 and a section of 100, it starts at y = 700.
            _documentsSection.Layout(new Rectangle(new Point(SafeArea.Left, adjustedDocumentsSection ? contentHeight - translationY - documentsSectionSize.Height : curY), documentsSectionSize));

            // The image covers the full content height as a backdrop behind the other children.
            var imageBox = new Rectangle(0, 0, width, contentHeight);

            _image.Layout(imageBox);

            ScrollerStack.Layout(new Rectangle(0, 0, width, contentHeight + translationY));
            ScrollerBase.Layout(new Rectangle(0, 0, width, height + translationY));
        }
    }
}
