using Xamarin.Forms;

namespace VelbeVik.SubViews.InitialLoad.CarouselItems
{
    /// <summary>
    /// This class is used to specify which DataTemplate to use depending on what data is actually being laid out at runtime.
    /// </summary>
    public class WelcomePageCarouselTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Templates are created once and shared by every item of the same type.
        /// </summary>
        private readonly DataTemplate _singleImageTemplate;
        private readonly DataTemplate _multipleImageTemplate;


        public WelcomePageCarouselTemplateSelector()
        {
            _singleImageTemplate = new DataTemplate(typeof(SingleImageContent));
            _multipleImageTemplate = new DataTemplate(typeof(MultipleImageContent));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is SingleImageCarouselItem)
                return _singleImageTemplate;
            if (item is MultipleImageCarouselItem)
            {
                return _multipleImageTemplate;
            }
            // Any other item type gets no template.
            return null;
        }
    }
}
