/*
 * Supplies Android values to shared drawing code. These are one NGraphics Android platform created
 * on first use, the screen density from MainActivity, the system theme, and an element's position
 * on the page. IsIOS11 is always false here.
 */
using VelbeVik.Base;
using VelbeVik.Android;
using NGraphics.Android;
using NGraphics.Interfaces;
using Xamarin.Forms;

namespace VelbeVik.IoCImplementations
{
    public class GraphicsHelper : IGraphicsHelper
    {
        /// <summary>
        /// Static, so every helper instance shares the same platform object.
        /// </summary>
        private static AndroidPlatform _androidPlatform;

        public bool IsIOS11 => false;

        public IPlatform GraphicsPlatform
        {
            get
            {
                if (_androidPlatform == null)
                {
                    _androidPlatform = new AndroidPlatform();
                }
                return _androidPlatform;
            }
        }

        public float Density => MainActivity.Density;

        /// <summary>
        /// The element's position on the page: its offsets within each parent added up, less
        /// the scrolled amount of any scroll view it sits in.
        /// </summary>
        public Point GetScreenCoordinates(VisualElement visualElement)
        {
            double x = 0, y = 0;
            // Example: a button at Y 10 in a stack at Y 100 inside a ScrollView at Y 0 that is
            // scrolled by 50 gives y = 10 + 100 + 0 - 50 = 60.
            for (Element element = visualElement; element != null; element = element.Parent)
            {
                if (element is VisualElement visual)
                {
                    x += visual.X + visual.TranslationX;
                    y += visual.Y + visual.TranslationY;
                }
                // The element's own scroll is skipped, so when the element is itself a ScrollView
                // its frame position is returned, not its content offset.
                if (element != visualElement && element is ScrollView scrollView)
                {
                    x -= scrollView.ScrollX;
                    y -= scrollView.ScrollY;
                }
            }
            return new Point(x, y);
        }

        /// <summary>
        /// Falls back to Unspecified when no Application is running.
        /// </summary>
        public OSAppTheme GetSystemTheme => Application.Current?.RequestedTheme ?? OSAppTheme.Unspecified;
    }
}
