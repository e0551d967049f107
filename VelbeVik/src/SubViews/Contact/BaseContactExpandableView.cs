/*
 * Provides the expand and collapse behavior for a contact block made of an always-visible head
 * section, optional hidden sections, and a read-more button underneath. Derived classes build the
 * head in InitializeHeader during construction. They build the hidden sections in
 * InitializeHiddenSections, which runs only on the first toggle. CreateResizeRequest hands the
 * container a ResizeRequest whose task flips the mode, reruns OnGoodLayout to restack the children
 * and relabel the button, and then animates every hidden section to its expanded or collapsed
 * rectangle. OnGoodLayout records the available width and the Y under the head, and the animation
 * step reads both values.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Helper;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Size = Xamarin.Forms.Size;

namespace VelbeVik.SubViews.Contact
{
    public abstract class BaseContactExpandableView : BaseStackItem
    {
        /// <summary>
        /// Milliseconds, used both for the container's ResizeRequest and for every section's
        /// LayoutTo, so the resize and the slide share one duration.
        /// </summary>
        private const uint AnimationLength = 450;

        /// <summary>
        /// Held only while a child insertion or removal is posted to the main thread in
        /// LayoutHiddenSections; the posted action itself runs later, outside the lock.
        /// </summary>
        private readonly object _lockObject;
        private readonly GoToButton _readMoreButton;

        /// <summary>
        /// False means collapsed. ResizeTask flips it before layout, so OnGoodLayout and the
        /// animation both see the new state.
        /// </summary>
        private bool _isReadMoreModeEnabled;
        /// <summary>
        /// Width from the last OnGoodLayout; used as the measuring width and the layout width for
        /// every hidden section.
        /// </summary>
        private double _maxLabelsWidth;
        /// <summary>
        /// Y just below the head section, where the first hidden section starts when expanded.
        /// </summary>
        private double _startSectionsPosition;

        /// <summary>
        /// Must be set by InitializeHeader, because OnGoodLayout and the animation dereference it
        /// without a null check.
        /// </summary>
        protected LegalDisclaimerSection HeadSection;
        /// <summary>
        /// Stays null until the first toggle; the null value is how ResizeTask knows the sections
        /// still have to be built.
        /// </summary>
        protected List<LegalDisclaimerSection> HiddenSections;

        /// <summary>
        /// InitializeHeader is an override called from this base constructor, so it runs before the
        /// derived constructor body.
        /// </summary>
        protected BaseContactExpandableView()
        {
            _lockObject = new object();
            InitializeHeader();

            _readMoreButton = new GoToButton
            {
                Icon = SvgImageProvider.ExpandDownIconRed,
                BackgroundColor = Color.Transparent,
                FontStyle = FontStyleProvider.FSAllCaps,
                TextColor = Colors.GrayTextColor()
            };
            Children.Add(_readMoreButton);
        }

        /// <summary>
        /// Turns off BaseStackItem's border drawing for this view.
        /// </summary>
        protected override bool IsDrawable => false;

        /// <summary>
        /// Reads and writes the button's own Command, so setting it replaces whatever command the
        /// button had.
        /// </summary>
        public DelegateCommand ReadMoreCommand
        {
            get => _readMoreButton.Command;
            set => _readMoreButton.Command = value;
        }

        public DelegateCommand ShowLicenseDetailsCommand { get; set; }

        protected abstract void InitializeHeader();

        protected abstract void InitializeHiddenSections();


        /// <summary>
        /// Nothing toggles when this method is called; each call of CreateResizeTaskFunc by the
        /// receiver starts a new ResizeTask that flips the mode once more.
        /// </summary>
        public object CreateResizeRequest()
        {
            Task CreateResizeTask()
            {
                async Task ResizeTask()
                {
                    // Runs while the mode is still collapsed, so LayoutHiddenSections only posts
                    // removals of sections that are not children yet, and its returned height is
                    // discarded.
                    if (HiddenSections == null)
                    {
                        InitializeHiddenSections();
                        LayoutHiddenSections(_readMoreButton.Y);
                    }

                    _isReadMoreModeEnabled = !_isReadMoreModeEnabled;

                    // Restacks the children for the new mode using the current Width and Height
                    // before the animation starts.
                    OnGoodLayout(Width, Height, false, MeasureConstraint.None);
                    await GetSectionsLayoutTasks();

                    Invalidate();
                }

                return ResizeTask();
            }

            return new ResizeRequest
            {
                AnimationLength = AnimationLength,
                CreateResizeTaskFunc = CreateResizeTask
            };
        }

        /// <summary>
        /// Computes one target rectangle per hidden section, then animates all of them together.
        /// Expanded sections stack from _startSectionsPosition with their measured heights, for
        /// example a start of 100 with heights 40 and 60 gives y=100 h=40 and y=140 h=60. Collapsed
        /// sections all shrink to height 0 (0.001 on UWP) at the head's Y.
        /// </summary>
        private async Task GetSectionsLayoutTasks()
        {
            var bounds = new List<Rectangle>();
            var heightSum = _startSectionsPosition;
            foreach (var section in HiddenSections)
            {
                // Index 1 puts the section right after the first child, so several newly inserted
                // sections end up in Children in reverse list order.
                if (!Children.Contains(section))
                    Children.Insert(1, section);

                var request = section.Measure(_maxLabelsWidth, double.PositiveInfinity).Request;
                var height = !_isReadMoreModeEnabled
                    ? Device.RuntimePlatform == Device.UWP ? 0.001 : 0
                    : request.Height;
                var y = !_isReadMoreModeEnabled
                    ? HeadSection.Y
                    : heightSum;

                bounds.Add(GetBounds(0, y, _maxLabelsWidth, height));

                heightSum += height;
            }

            // The head shows its bottom border only while collapsed, when no section sits below
            // it.
            HeadSection.DisplayBottomBorder = !_isReadMoreModeEnabled;
            var layoutTasks = new List<Task>();

            // Every animation is started in reverse list order before any is awaited; WhenAll
            // finishes when the longest one ends.
            for (var i = bounds.Count - 1; i > -1; i--)
            {
                layoutTasks.Add(HiddenSections[i].LayoutTo(bounds[i], AnimationLength, Easing.SinInOut));
            }

            await Task.WhenAll(layoutTasks);
        }

        /// <summary>
        /// Returns the read-more button's bottom edge plus the same 4×StandardSpace padding that
        /// OnGoodLayout adds, which equals the height OnGoodLayout last returned.
        /// </summary>
        public double GetHiddenSectionsTotalHeight()
        {
            return _readMoreButton.Y + _readMoreButton.Height + 4 * AppConstants.StandardSpace;
        }

        /// <summary>
        /// Stacks the head, the hidden sections when expanded, and the button. For example, a head
        /// of 80, expanded sections of 40 and 60, a button of 30 and a StandardSpace of 4 give
        /// 80+100+30+16 = 226 as the returned height.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            const double x = 0;
            var y = 0.0;

            _maxLabelsWidth = width;
            var headSize = HeadSection.GoodMeasure(_maxLabelsWidth, height, MeasureConstraint.WidthUpTo);
            HeadSection.Layout(GetBounds(x, y, headSize.Width, headSize.Height));

            y += headSize.Height;
            _startSectionsPosition = y;

            // Before the first toggle there are no hidden sections, so the button sits directly
            // under the head.
            if (HiddenSections != null)
                y = LayoutHiddenSections(y);

            _readMoreButton.Text = _isReadMoreModeEnabled ? "READ_LESS".Localize() : "READ_MORE".Localize();
            _readMoreButton.Icon = _isReadMoreModeEnabled
                ? SvgImageProvider.ExpandUpIconRed
                : SvgImageProvider.ExpandDownIconRed;

            var readMoreSize = _readMoreButton.Measure(_maxLabelsWidth, height).Request;
            // x is 0, so width - 2*x is the full width.
            _readMoreButton.Layout(GetBounds(x, y, width - 2 * x, readMoreSize.Height));
            y += readMoreSize.Height + 4 * AppConstants.StandardSpace;

            return new Size(width, y);
        }

        /// <summary>
        /// Expanded: posts an insertion for each section, measures it, lays it out at the running Y
        /// and returns the Y past the last section. Collapsed: posts removals and returns y
        /// unchanged. Measuring happens right away, while the insertion runs later on the main
        /// thread.
        /// </summary>
        private double LayoutHiddenSections(double y)
        {
            var montlySum = y;
            foreach (var section in HiddenSections)
            {
                if (_isReadMoreModeEnabled)
                {
                    lock (_lockObject)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (!Children.Contains(section))
                                Children.Insert(1, section);
                        });
                    }
                    var request = section.Measure(_maxLabelsWidth, double.PositiveInfinity).Request;
                    section.Layout(GetBounds(0, montlySum, request.Width, request.Height));

                    montlySum += request.Height;
                }
                else
                {
                    lock (_lockObject)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (Children.Contains(section))
                                Children.Remove(section);
                        });
                    }
                }
            }

            return montlySum;
        }
    }
}
