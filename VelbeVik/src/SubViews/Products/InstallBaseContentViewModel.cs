/*
 * Holds the data for the install-base content page: the constructor hands every service to the
 * base view model and then calls Init, which sets the localized title, description and image path
 * once. Each OnNavigatedTo opens one unit of work to read the life-cycle document name from the
 * app config and load that document. When a document is found, Highlights gets a single item that
 * opens it through ShowDocumentCommand. LifeCycleDocumentItem is overwritten on every navigation,
 * so it always reflects the latest lookup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Document;
using VelbeVik.Services.EFinder;
using VelbeVik.Services.Image;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Jira;
using VelbeVik.Services.Language;
using VelbeVik.Services.Location;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Partner;
using VelbeVik.Services.Phone;
using VelbeVik.Services.Share;
using VelbeVik.Services.Training;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Utilities.Image;
using AppConfigRepository = VelbeVik.Services.StartupAndConfig.AppConfigRepository;

namespace VelbeVik.SubViews.Products
{
    public class InstallBaseContentViewModel : BaseProductViewModel
    {
        /// <summary>
        /// Field initializers run before any constructor body, so this service is ready when the
        /// constructor calls Init.
        /// </summary>
        private readonly IOfflineImagesService _imageService = Resolver.Resolve<IOfflineImagesService>();

        /// <summary>
        /// All injected services go to the base unchanged; only Init runs here, after the base
        /// constructor has finished.
        /// </summary>
        public InstallBaseContentViewModel(
            INavigator navigator,
            IStickyHeaderNavigator stickyHeaderNavigator,
            INavigationElementService navigationElementService,
            IDocumentService documentService,
            IUserCurrentSettings userCurrentSettings,
            IUrlGenerator urlGenerator,
            IShareService shareService,
            IPartnerService partnerService,
            ILocationService locationService,
            ITrainingService trainingService,
            ITrackingService trackingService,
            IAuthenticationManager authenticationManager,
            IOfflineImagesService offlineImagesService,
            IJiraService jiraService,
            IEFinderService eFinderService,
            IMailManager mailManager,
            IPhoneService phoneService
        ) : base(navigator,
            stickyHeaderNavigator,
            navigationElementService,
            documentService,
            userCurrentSettings,
            urlGenerator,
            shareService,
            partnerService,
            locationService,
            trainingService,
            trackingService,
            authenticationManager,
            offlineImagesService,
            jiraService,
            eFinderService,
            mailManager,
            phoneService)
        {
            Init();
        }

        /// <summary>
        /// Null when no document matches the configured or default key; reassigned on every
        /// navigation.
        /// </summary>
        public DocumentItem LifeCycleDocumentItem { get; set; }

        /// <summary>
        /// Set only in Init, so it keeps the language that was active when the view model was
        /// built.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Null when the image lookup throws in Init.
        /// </summary>
        public string ImagePath { get; private set; }

        private void Init()
        {
            Title = "InstallBaseContent_Title".Localize();
            Description = "InstallBaseContent_Text".Localize();
            // If the image cannot be found, the exception is ignored and ImagePath stays null; the
            // title and description are still set.
            try
            {
                // The image is looked up by this fixed asset id, not by anything taken from the
                // navigation parameter.
                ImagePath = _imageService.GetImagePathByConnectImageId("asset-installBaseContent");
            }
            catch (Exception)
            {
            }
        }

        public override async Task OnNavigatedTo(object parameter)
        {
            // The base navigation handling finishes before the config and document lookups start.
            await base.OnNavigatedTo(parameter);

            // One unit of work covers both lookups, the config value and the document.
            using (var unitOfWork = Resolver.Resolve<IUnitOfWorkFactory>().Create())
            {
                // The null-conditional yields null when the config key has no entry, which the
                // fallback below treats like an empty value.
                var lifeCycleDocumentName = new AppConfigRepository(unitOfWork)
                    .GetByKey(AppConfigKey.LifeCycleManagementDocument)?.Value;
                // An empty or missing config value falls back to the default life-cycle document
                // key.
                LifeCycleDocumentItem = new DocumentItemRepository(unitOfWork)
                    .Get(string.IsNullOrEmpty(lifeCycleDocumentName)
                        ? AppConstants.DefaultLifeCycleManagementDocumentKey
                        : lifeCycleDocumentName, null);
                // If there is no document, Highlights is not set here.
                if (LifeCycleDocumentItem == null)
                {
                    // Returning from inside the using block still disposes the unit of work.
                    return;
                }

                // The subtitle joins the localized size label, the converted size and the
                // localized category, separated by " | ".
                Highlights = new List<SingleLineItem>
                {
                    new SingleLineItem
                    {
                        // The document itself is the command parameter, so ShowDocumentCommand
                        // receives the item it should open. The title is a fixed string, while the
                        // subtitle is localized and reads as the size label, a space, the
                        // converted size, two spaces, a bar, two spaces and the category.
                        CommandParameter = LifeCycleDocumentItem,
                        Icon = SvgImageProvider.DocumentIconSource,
                        Title = "Life Cycle Management EP Products",
                        OpenCommand = ShowDocumentCommand,
                        Subtitle = "Content_UpdateSize".Localize() + " " +
                                   SizeUtils.ConvertSize(LifeCycleDocumentItem.Size) + "  |  " +
                                   DocumentCategoryNameFixer.FixCategoryName(LifeCycleDocumentItem.DocumentKind)
                                       .Localize()
                    }
                };
            }
        }
    }
}
