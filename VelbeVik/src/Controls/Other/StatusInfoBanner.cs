/*
 * Banner that shows which server the app uses and, when offline, a localized no-network notice,
 * centred in a strip with a standard space above and below.
 */
using Xamarin.Forms;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Resources;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Utilities;

namespace VelbeVik.Controls.Other
{
    public class StatusInfoBanner : EmptyTileButton
    {
        private readonly ExtendedLabel _serverInfoLabel;

        private UrlGenerator UrlGenerator { get; }

        public StatusInfoBanner()
        {
            // The label starts with the current server name, even before SetStatusLabelText is
            // called.
            UrlGenerator = new UrlGenerator();
            BackgroundColor = Colors.StatusInfoBarBackgroundColor();

            _serverInfoLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandardSingleLine,
                TextColor = Colors.SelectedBaseTextColor(),
                Text = $"{UrlGenerator.CurrentServer} server"
            };

            Children.Add(_serverInfoLabel);
        }

        /// <summary>
        /// With a server set, the text is the server name, plus " / " and the no-network text when
        /// offline. With ServerTypeEnum.None, the text becomes the no-network text when offline and
        /// is left as it was when online.
        /// </summary>
        public void SetStatusLabelText(bool isInternetConnection)
        {
            if (UrlGenerator.CurrentServer != DRAVEVIO.DRASALIN.Common.Enums.ServerTypeEnum.None)
            {
                var statusLabelText = $"{UrlGenerator.CurrentServer} server";
                if (!isInternetConnection)
                {
                    statusLabelText += " / ";
                    statusLabelText += AppResources.Dashboard_NoNetwork.Localize();
                }

                _serverInfoLabel.Text = statusLabelText;
            }
            else if (!isInternetConnection)
            {
                _serverInfoLabel.Text = AppResources.Dashboard_NoNetwork.Localize();
            }
        }

        /// <summary>
        /// Calls MakeDirty and then Xamarin.Forms' ForceLayout, so a text changed by
        /// SetStatusLabelText can be laid out again.
        /// </summary>
        public void Refresh()
        {
            MakeDirty();
            ForceLayout();
        }

        protected override Size OnGoodLayout(
            double width,
            double height,
            bool shouldLayout,
            Utilities.Layout.MeasureConstraint measureConstraint)
        {
            // A zero or negative size in both directions is returned unchanged, and the label is
            // not touched.
            if (width <= 0 && height <= 0)
            {
                return new Size(width, height);
            }

            var labelSize = _serverInfoLabel.MeasureText(width, height);
            var labelX = (width - labelSize.Width) / 2;
            var y = AppConstants.StandardSpace;
            // The label is laid out on every call and centred horizontally; the banner's height is
            // the label height plus a standard space above and below.
            _serverInfoLabel.Layout(GetBounds(labelX, y, labelSize.Width, labelSize.Height));

            y += (float) labelSize.Height + AppConstants.StandardSpace;

            return new Size(width, y);
        }
    }
}
