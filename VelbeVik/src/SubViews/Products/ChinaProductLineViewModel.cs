/*
 * Holds the title, subtitle and sub-items of the NavigationElement it is navigated to. On back
 * navigation it calls RaiseUpdateScrollPosition and completes with true.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Language;
using VelbeVik.Services.ContentItem;

namespace VelbeVik.SubViews.Products
{
    public class ChinaProductLineViewModel : ViewModelBase, INavigable, IBackable
    {
        string _title;
        string _subTitle;
        ObservableCollection<NavigationElement>  _subItems;

        public ChinaProductLineViewModel()
        {
            SubItems = new ObservableCollection<NavigationElement>();
        }

        public string Title
        {
            get { return _title;}
            set { Set(ref _title, value); }
        }

        public string SubTitle
        {
            get { return _subTitle;}
            set { Set(ref _subTitle, value); }
        }

        public ObservableCollection<NavigationElement> SubItems
        {
            get { return  _subItems; }
            set { Set(ref _subItems, value); }
        }

        public Task OnNavigatedTo(object parameter)
        {
            // A parameter that is not a NavigationElement is treated like null and resets every
            // property to empty.
            NavigationElement element = parameter as NavigationElement;

            SetNewViewModelDataFromNavigationElement(element);

            return Task.CompletedTask;
        }

        private void SetNewViewModelDataFromNavigationElement(NavigationElement element)
        {
            if (element == null)
            {
                Title = string.Empty;
                SubTitle = string.Empty;
                SubItems = new ObservableCollection<NavigationElement>();
                return;
            }
            // For the root item, the localized MyIndustry title and text are written into the
            // element itself before being copied here, so the element keeps them afterwards.
            if (CheckIfContentItemIsRootItem(element.ContentItem))
            {
                SetElementTitlesForRootElement(element);
            }
            Title = element.Title;
            SubTitle = element.SubTitle;
            // SubItems takes the element's own collection rather than a new one, so changes to it
            // show in the list.
            SubItems = element.SubItems;
        }

        private static void SetElementTitlesForRootElement(NavigationElement element)
        {
            element.Title = "MyIndustry_Title".Localize();
            element.SubTitle = "MyIndustry_Text".Localize();
        }

        private static bool CheckIfContentItemIsRootItem(ContentItem contentItem)
        {
            // The root is recognised only by this content key.
            return contentItem.Key == "myIndustry2";
        }

        public Task OnBackAsync()
        {
            RaiseUpdateScrollPosition();
            return Task.FromResult(true);           
        }
    }
}
