/*
 * A non-drawing tile that stacks a bold localized header above two expandable views, the legal
 * disclaimer and the privacy policy, and exposes their detail commands as its own properties. Each
 * section's read-more command gets a resize request from that section, sends it to OnResize
 * subscribers through the event manager, and then marks this tile dirty and forces a new layout.
 * OnGoodLayout places the children top to bottom and returns their summed height.
 */
using System;
using DRAVEVIO.DRASALIN.Common.Utilities;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Contact
{
    public class LegalDisclaimer : TileButton2, IResizable
    {
        private readonly ExtendedLabel _header;
        private readonly BaseContactExpandableView _legalDisclaimerContent;
        private readonly BaseContactExpandableView _privacyPolicyContent;

        /// <summary>
        /// Holds the subscriptions added through the OnResize accessors and is what
        /// OpenReadMoreSection invokes.
        /// </summary>
        public ConnectWeakEventManager EventManager { get; }

        public DelegateCommand ShowLicenseDetailsCommand
        {
            get => _legalDisclaimerContent.ShowLicenseDetailsCommand;
            set => _legalDisclaimerContent.ShowLicenseDetailsCommand = value;
        }

        /// <summary>
        /// Exposes the privacy policy view's detail command, which that view stores in its
        /// ShowLicenseDetailsCommand property.
        /// </summary>
        public DelegateCommand ShowPrivacyPolicyDetailsCommand
        {
            get => _privacyPolicyContent.ShowLicenseDetailsCommand;
            set => _privacyPolicyContent.ShowLicenseDetailsCommand = value;
        }

        protected override bool IsDrawable => false;

        public LegalDisclaimer()
        {
            _header = new ExtendedLabel
            {
                Text = "Settings_LegalDisclaimer".LocalizePerBusinessStream()
            };
            Children.Add(_header);

            EventManager = new ConnectWeakEventManager();

            _header.FontAttributes = FontAttributes.Bold;
            _header.FontStyle = FontStyleProvider.FSHeader;

            _legalDisclaimerContent = new LegalDisclaimerContent
            {
                ReadMoreCommand = new DelegateCommand(() => OpenReadMoreSection(_legalDisclaimerContent))
            };
            Children.Add(_legalDisclaimerContent);

            _privacyPolicyContent = new PrivacyPolicyContent
            {
                ReadMoreCommand = new DelegateCommand(() => OpenReadMoreSection(_privacyPolicyContent))
            };
            Children.Add(_privacyPolicyContent);
        }

        /// <summary>
        /// The request is taken from the section's current state before it is broadcast, so
        /// subscribers resize first; MakeDirty and ForceLayout then re-run OnGoodLayout with the
        /// new sizes.
        /// </summary>
        private void OpenReadMoreSection(BaseContactExpandableView expandableView)
        {
            var request = expandableView.CreateResizeRequest();
            EventManager.InvokeHandlers<object>("OnResize", this, request);
            MakeDirty();
            ForceLayout();
        }

        /// <summary>
        /// Sums both sections' hidden-section heights.
        /// </summary>
        public double GetTotalHeight => _legalDisclaimerContent.GetHiddenSectionsTotalHeight() + _privacyPolicyContent.GetHiddenSectionsTotalHeight();

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            double topCoordinate = 0;

            // With empty header text the header is not laid out, and the first section starts one
            // StandardSpace from the top.
            if (!string.IsNullOrEmpty(_header.Text))
            {
                var headerSize = _header.MeasureText(width, height);
                _header.Layout(GetBounds(0, 4 * AppConstants.StandardSpace, width, headerSize.Height));
                // The header height is truncated to an integer before being added. For a height of
                // 20.7 and a StandardSpace of 5, top becomes 20 + 20 = 40, and then 45 after the
                // next line.
                topCoordinate += (int)headerSize.Height + 4 * AppConstants.StandardSpace;
            }

            topCoordinate += AppConstants.StandardSpace;

            // Each section is measured against the full width and height but laid out at its own
            // measured width.
            var legalInformationExpandableViewSize = _legalDisclaimerContent.GoodMeasure(width, height, measureConstraint);
            _legalDisclaimerContent.Layout(GetBounds(0, topCoordinate, legalInformationExpandableViewSize.Width, legalInformationExpandableViewSize.Height));
            topCoordinate += legalInformationExpandableViewSize.Height;

            var privacyInformationExpandableView = _privacyPolicyContent.GoodMeasure(width, height, measureConstraint);
            _privacyPolicyContent.Layout(GetBounds(0, topCoordinate, privacyInformationExpandableView.Width,
                privacyInformationExpandableView.Height));
            topCoordinate += privacyInformationExpandableView.Height;

            // Adds one scaled unit below the privacy policy section.
            return new Size(width, topCoordinate + EmptyTileButton.ScaleDimension(1));
        }

        public event EventHandler<ResizeRequest> OnResize
        {
            add => EventManager.WeakSubscribe(value, "OnResize");
            remove => EventManager.Unsubscribe(value.Target, "OnResize");
        }
    }
}
