/*
 * Holds the texts and image path for the ad-hoc products view, copied from the navigation element
 * passed in on navigation. AdHocEventViewModel fills that element's title, description and image
 * id from the product section.
 */
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Services.Image;
using VelbeVik.Services.Navigation;
using System;
using System.Threading.Tasks;

namespace VelbeVik.SubViews.AdHocEvent.ViewModels
{
    public class AdHocProductsViewModel : ViewModelBase, INavigable
    {
        private readonly IOfflineImagesService _imageService;

        public AdHocProductsViewModel(IOfflineImagesService imageService)
        {
            this._imageService = imageService;
        }

        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Description { get; set; }
        public string ImagePath { get; set; }

        /// <summary>
        /// Any other parameter type leaves all properties unchanged.
        /// </summary>
        public Task OnNavigatedTo(object parameter)
        {
            if (parameter is NavigationElement dto)
            {
                Title = dto.Title;
                Description = dto.Description;
                // If the image service throws for this id, ImagePath keeps its previous value
                // while the title and description are still updated.
                try
                {
                    ImagePath = _imageService.GetImagePathByConnectImageId(dto.ImageUrl);
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            return Task.FromResult(true);
        }
    }
}
