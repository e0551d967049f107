using VelbeVik.Controls.ControlsBase;

namespace VelbeVik.Controls.PopOutMenu
{
    /// <summary>
    /// View model for NewFeaturePopOutMenu, passing description and icon
    /// </summary>
    public class NewFeature
    {
        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        public ImageProxy Icon { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title { get; set; }
    }
}
