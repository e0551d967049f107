/*
 * Shows one wire-frame tile button, centred in the tile, that raises OpenButtonClicked when
 * tapped. The subscriber to that event decides what to open.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities.Layout;
using System;
using Xamarin.Forms;

namespace VelbeVik.Browser
{
    public class ArContentViewer : TileButtonBase2
    {
        private readonly TileButton2 _openButton;

        public ArContentViewer()
        {
            _openButton = new TileButton2
            {
                Text = "Open_3D_Model".Localize(),
                Command = new DelegateCommand(OpenArViewerAction),
                Kind = TileButton2.TileButtonStyle.WireFrame,
                AutomationId = "3D_Model_Launch"
            };

            Children.Add(_openButton);
        }

        protected override bool IsDrawable => false;

        public string FilePath { get; set; }

        private void OpenArViewerAction()
        {
            // The event carries no data: subscribers get this viewer as sender and null as the
            // EventArgs.
            OpenButtonClicked?.Invoke(this, null);
        }

        public event EventHandler OpenButtonClicked;

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Centres a button four button-heights wide. With a tile 200 high and ButtonSize 50,
            // yOffset is 75 and the button is 200 wide.
            var yOffset = (height - AppConstants.ButtonSize) / 2.0;
            var bw = AppConstants.ButtonSize * 4;
            _openButton.Layout(GetBounds((width - bw) / 2.0, yOffset, bw, AppConstants.ButtonSize));
            // Always reports the full size offered, whatever the button's size or the shouldLayout
            // flag.
            return new Size(width, height);
        }
    }
}
