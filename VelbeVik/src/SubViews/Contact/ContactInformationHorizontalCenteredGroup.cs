/*
 * Shows the contact sections as tiles in one or two columns. The constructor creates one repeater
 * per contact category plus the about and legal blocks. It subscribes to child add and remove
 * first so resizable children can request relayout. When a ContactInformationViewModel becomes the
 * binding context, its item lists fill the repeaters, and empty or internal sections are hidden.
 * OnGoodLayout places the visible TileButtonBase2 children greedily, putting each next tile in
 * whichever column keeps the two column bottoms closest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Dashboard;
using VelbeVik.LocalLowResources;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.Settings;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using SetResource = VelbeVik.LocalLowResources.AppResources;
using static VelbeVik.Services.Language.LanguageExtensions;


namespace VelbeVik.SubViews.Contact
{
    public class ContactInformationHorizontalCenteredGroup : EmptyTileButton
    {
        private readonly RepeaterView _customerSupportControl;
        private readonly LegalDisclaimer _legalDisclaimerControl;
        private readonly RepeaterView _technicalServiceControl;
        private readonly RepeaterView _superuserControl;
        private readonly RepeaterView _serviceDeskControl;
        private readonly RepeaterView _sendFeedbackControl;
        private readonly RepeaterView _legacyContactControl;

        

        public ContactInformationHorizontalCenteredGroup()
        {
            // The legacy and customer support repeaters share the same title resource.
            _legacyContactControl = CreateRepeater(nameof(SetResource.Settings_Contact_Support_Button).LocalizePerBusinessStream());
            _customerSupportControl = CreateRepeater(nameof(SetResource.Settings_Contact_Support_Button).LocalizePerBusinessStream());
            _technicalServiceControl = CreateRepeater(nameof(SetResource.Settings_Contact_TechnicalService_Button).LocalizePerBusinessStream());
            _superuserControl = CreateRepeater(nameof(SetResource.Settings_Contact_Superuser_Button).LocalizePerBusinessStream());
            _serviceDeskControl = CreateRepeater(nameof(SetResource.Settings_Contact_Servicedesk_Button).LocalizePerBusinessStream());
            _sendFeedbackControl = CreateRepeater(nameof(SetResource.Settings_Contact_SendFeedback_Button).LocalizePerBusinessStream());
            _legalDisclaimerControl = new LegalDisclaimer();

            // These handlers are subscribed before any child is added, so every IResizable child
            // added below gets HandleResize attached.
            ChildRemoved += OnChildRemoved;
            ChildAdded += OnChildAdded;
            Children.Add(_legacyContactControl);
            Children.Add(_customerSupportControl);
            Children.Add(_technicalServiceControl);
            Children.Add(_superuserControl);
            Children.Add(_serviceDeskControl);
            Children.Add(_sendFeedbackControl);
            Children.Add(new ContactAboutControl());
            Children.Add(_legalDisclaimerControl);
        }

        private static RepeaterView CreateRepeater(string title) => new RepeaterView()
        {
            ItemTemplate = new DataTemplate(typeof(ContactInfoButton)),
            HasBorder = true,
            Text = title,
            FontStyle = FontStyleProvider.FSHeader
        };

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context returns early and leaves the repeaters and command as they
            // were.
            if (!(BindingContext is ContactInformationViewModel viewModel))
                return;

            SetupRepeater(_legacyContactControl, viewModel.LegacyInfo);
            SetupRepeater(_customerSupportControl, viewModel.CustomerSupportContactInfo);
            SetupRepeater(_technicalServiceControl, viewModel.TechnicalServiceInfo);
            SetupRepeater(_serviceDeskControl, viewModel.ServiceDeskContactInfo);
            SetupRepeater(_superuserControl, viewModel.SuperuserContactInfo);
            SetupRepeater(_sendFeedbackControl, viewModel.FeedbackInfo);

            // This runs after SetupRepeater, so hiding the internal sections overrides the
            // visibility set from their item counts.
            if (!viewModel.IsInternalInfoVisible)
            {
                _serviceDeskControl.IsVisible = false;
                _superuserControl.IsVisible = false;
            }

            _legalDisclaimerControl.ShowLicenseDetailsCommand = viewModel.ShowLicenseDetailsCommand;
        }

        /// <summary>
        /// The source is materialized once so that ItemsSource and the emptiness check use the same
        /// list. A null or empty source hides the repeater.
        /// </summary>
        private static void SetupRepeater(RepeaterView repeater, IEnumerable<ContactInformationItem> itemsSource)
        {
            var itemsList = itemsSource?.ToList();
            repeater.ItemsSource = itemsList;
            repeater.IsVisible = itemsList != null && itemsList.Any();
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {

            // Layout works inside the safe-area margins, and the return statement adds them back.
            width -= SafeArea.HorizontalMargins;

            // Two columns need at least 1024 units. For example, at width 1100 with a space of 24,
            // childWidth is (1100 − 3·24) / 2 = 514.
            var isHorizontal = width >= 1024;
            var columns = isHorizontal ? 2 : 1;
            double space = AppConstants.StandardSpace * 3 /* left right and between rows */;
            var childWidth = (width - (columns + 1) * space);

            if (isHorizontal)
                childWidth /= 2;

            double leftY = 3 * AppConstants.StandardSpace;


            // leftY tracks the left column's bottom and y the right column's bottom; both start
            // at the top gap.
            var y = leftY; // starting y position for the right column

            // for the horizontal layout, the last block may span both columns
            var widthOfTwoChilds = 2 * childWidth + space;

            // Stacked tiles get no vertical gap between them. Space is used only for the edges and
            // between columns.
            const int space1 = 0;

            // we have to reverse the list because we pop the child from the end of the list
            var childStack = new Stack<TileButtonBase2>(Children.OfType<TileButtonBase2>().Where(child => child.IsVisible).Reverse());

            // pop the child from the end of the list, probably not the best way to do it, but it works
            while (childStack.Any())
            {
                // get the next child
                var child = childStack.Pop();
                // Every popped child starts in the left column at x = space.
                double x0 = space;
                // we are the end of the stack we adjust the (visually) larger license disclaimer block to be in line with the other block
                // then there will be place between the left and right column
                var blockWidth = childStack.Count == 0 && isHorizontal && leftY > y ? widthOfTwoChilds : childWidth;

                // The left-column child is measured with unbounded height, and the result is
                // truncated to a whole number.
                var measuredHeight = (int)child.Measure(blockWidth, double.PositiveInfinity).Request.Height;

                child.Layout(new Rectangle(x0 + SafeArea.Left, leftY, blockWidth, measuredHeight));
                leftY += measuredHeight + space1;

                // This moves x0 to the right column: space + childWidth + space.
                x0 += childWidth + space;
                // The next tile goes on the side that leaves the two bottoms closer. For example,
                // with leftY 300, y 100 and height 150, diffY is 350 and diffY2 is 50, so the tile
                // goes right and y becomes 250. With leftY 450 and y 400, the break hands the next
                // tile to the left column.
                while (childStack.Any() && isHorizontal)
                {
                    var nextChild = childStack.Peek();

                    var measuredHeight2 = nextChild.Measure(blockWidth, height).Request.Height;

                    if (nextChild is LegalDisclaimer block)
                    {
                        // A LegalDisclaimer reports its height through GetTotalHeight instead of
                        // the measured request.
                        measuredHeight2 = block.GetTotalHeight;
                    }

                    var diffY = Math.Abs(leftY + measuredHeight2 - y);
                    var diffY2 = Math.Abs(y + measuredHeight2 - leftY);
                    if (diffY < diffY2)
                        break;

                    nextChild.Layout(new Rectangle(x0 + SafeArea.Left, y, blockWidth, measuredHeight2));
                    childStack.Pop();
                    y += measuredHeight2 + space1;
                }

                // After each round, column bottoms that differ by less than ButtonSize are evened
                // out.
                AlignColumns(ref leftY, ref y);
            }

            // The reported height is the taller column plus the bottom safe area and the content
            // margin.
            return new Size(width + SafeArea.HorizontalMargins, Math.Max(leftY, y) + SafeArea.Bottom + AppConstants.ContentMargin);
        }

        /// <summary>
        /// Both bottoms snap to the taller one only when they are within ButtonSize of each other.
        /// For example, with ButtonSize 50, bottoms of 300 and 320 both become 320, while 300 and
        /// 400 stay as they are.
        /// </summary>
        private static void AlignColumns(ref double startYLeft, ref double startYRight)
        {
            if (Math.Abs(startYLeft - startYRight) < AppConstants.ButtonSize)
            {
                var maxValue = Math.Max(startYLeft, startYRight);
                startYLeft = maxValue; startYRight = maxValue;
            }
        }

        private void OnChildAdded(object sender, ElementEventArgs elementEventArgs)
        {
            if (elementEventArgs.Element is IResizable resizable)
                resizable.OnResize += HandleResize;
        }

        /// <summary>
        /// This awaits the child's resize task, then invalidates layout so OnGoodLayout runs again
        /// with the new child sizes.
        /// </summary>
        private async void HandleResize(object sender, ResizeRequest resizeRequest)
        {
            await Task.WhenAll(new List<Task> { resizeRequest.CreateResizeTaskFunc() });
            this.InvalidateLayout();
        }

        /// <summary>
        /// Unsubscribing keeps removed children from triggering relayout of this group.
        /// </summary>
        private void OnChildRemoved(object sender, ElementEventArgs elementEventArgs)
        {
            if (elementEventArgs.Element is IResizable resizable)
                resizable.OnResize -= HandleResize;
        }
    }
}
