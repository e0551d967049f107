using VelbeVik.Controls.ControlsBase;

namespace VelbeVik.SubViews.InitialLoad.CarouselItems
{
    /// <summary>
    /// Carousel slide data for a single icon. Selected by WelcomePageCarouselTemplateSelector and
    /// rendered by SingleImageContent.
    /// </summary>
    public class SingleImageCarouselItem : ICarouselItem
    {
        /// <summary>
        /// Gets or sets the icon image.
        /// </summary>
        /// <value>The icon image.</value>
        public ScalableIcon Image { get; set; }

        /// <summary>
        /// Sets the title
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }

        /// <summary>
        /// Sets the subtitle.
        /// </summary>
        /// <value>The subtitle.</value>
        public string Subtitle { get; set; }
    }
}
