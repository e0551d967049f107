/*
 * A carousel entry with a settable title and subtitle.
 */
namespace VelbeVik.SubViews.InitialLoad.CarouselItems
{
    public interface ICarouselItem
    {
        string Title { get; set; }
        string Subtitle { get; set; }
    }
}
