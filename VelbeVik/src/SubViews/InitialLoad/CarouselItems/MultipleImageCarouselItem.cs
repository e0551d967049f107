using VelbeVik.Controls.ControlsBase;
using System.Collections.Generic;

namespace VelbeVik.SubViews.InitialLoad.CarouselItems
{
    /// <summary>
    /// Carousel slide data for a row of icons drawn around a centre icon. Selected by
    /// WelcomePageCarouselTemplateSelector and rendered by MultipleImageContent.
    /// </summary>
    public class MultipleImageCarouselItem : ICarouselItem
    {
        /// <summary>
        /// Gets or sets the icon image.
        /// </summary>
        /// <value>The icon image.</value>
        public IEnumerable<ScalableIcon> Images { get; set; }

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
