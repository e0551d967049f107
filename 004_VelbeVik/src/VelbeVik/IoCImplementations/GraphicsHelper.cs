using VelbeVik.Base;
using App1;
using NGraphics.Android;
using NGraphics.Interfaces;

namespace VelbeVik.IoCImplementations
{
    public class GraphicsHelper : IGraphicsHelper
    {
        /// <summary>
        /// The platform is static, so one instance is shared by all helpers and created on first
        /// access.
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

        /// <summary>
        /// Reads the density that MainActivity stores.
        /// </summary>
        public float Density => MainActivity.Density;
    }
}
