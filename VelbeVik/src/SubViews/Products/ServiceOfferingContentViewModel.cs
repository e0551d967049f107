using System.Threading.Tasks;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.StickyHeader;

namespace VelbeVik.SubViews.Products
{
    /// <summary>
    /// Content pane of a service offering: title, subtitle, description and image of the offering element.
    /// </summary>
    public class ServiceOfferingContentViewModel : StickyHeaderRootViewModel
    {
        public override string ViewAutomationId => "ServiceOfferingContentView";

        public override Task OnNavigatedTo(object parameter)
        {
            if (parameter is NavigationElement element)
            {
                Title = element.Title;
                Subtitle = element.SubTitle;
                Description = element.Description;
                ImagePath = element.ImageLocalPath;
            }
            IsInitialized = true;
            return Task.FromResult(true);
        }
    }
}
