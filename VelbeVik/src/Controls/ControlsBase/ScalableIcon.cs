/*
 * Holds a default and a scaled image and returns one of them per call, chosen by a flag or by a
 * callback.
 */
using System;

namespace VelbeVik.Controls.ControlsBase
{
    public class ScalableIcon
    {
        private readonly ImageProxy _defaultImage;
        private readonly ImageProxy _scaledImage;

        public ScalableIcon(ImageProxy defaultImage, ImageProxy scaledImage)
        {
            _defaultImage = defaultImage;
            _scaledImage = scaledImage;
        }

        public ImageProxy GetIcon(bool scaled)
        {
            if (!scaled)
            {
                return _defaultImage;
            }

            return _scaledImage;
        }

        /// <summary>
        /// The callback is invoked on each call, so the choice follows its current result.
        /// </summary>
        public ImageProxy GetIcon(Func<bool> scaled)
        {
            return GetIcon(scaled.Invoke());
        }
    }
}
