/*
 * Extends TileButton2 with selection and border state: setting Selected or BorderColor stores the
 * value and calls Invalidate so the button redraws, while IsLeftBorderVisible is a plain property
 * that triggers no invalidation.
 */
using VelbeVik.Controls.BasicControls;
using Xamarin.Forms;

namespace VelbeVik.SubViews.LifecycleManagement
{
    /// <summary>
    /// A simple resizable Tiled button with SVG background
    /// Adds borders for selector
    /// </summary>
    public class TabButton : TileButton2
    {
        public bool IsLeftBorderVisible { get; set; }

        private bool _selected;
        private Color _borderColor;
        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                Invalidate();
            }
        }

        public Color BorderColor
        {
            get => _borderColor;
            set
            {
                _borderColor = value;
                Invalidate();
            }
        }

    }
}
