/*
 * Holds one snapshot of news for the dashboard and splits it into ordinary news and the
 * notifications the current user should see. Assigning BaseNewsItems is the only trigger: the
 * setter stores the list and at once runs DivideNewsIntoTypes, which fetches the current user
 * profile from the resolver and filters notifications by category. The three key maps translate
 * profile selections into notification category ids. The optional user settings decide whether
 * product-group filtering applies. SortNewsItems reorders the notification list afterwards, and
 * VideoInfo with VideoThumbnailImageFile carry an optional featured video set by the caller.
 */
using VideoPresentationDto = DRAVEVIO.DRASALIN.CommunicationModel.Model.Videos.VideoInfo;
namespace VelbeVik.VmServices.News
{
    using System.Collections.Generic;
    using System.Linq;
    using VelbeVik.Controls.Dashboard;
    using VelbeVik.Services.Image;
    using VelbeVik.Services.Interfaces;
    using VelbeVik.Services.UserProfile;
    using VelbeVik.Services.Utilities;
    using Resolver = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver;

    /// <summary>
    /// Class for news data.
    /// </summary>
    public class NewsCategoryContext
    {
        /// <summary>
        /// Optional; when null the product-group pass in DivideNewsIntoTypes is skipped entirely,
        /// because that pass needs a country to compare against.
        /// </summary>
        private readonly IUserCurrentSettings _userCurrentSettings;

        /// <summary>
        /// ParentCategoryId values used as fallbacks: when the profile selects nothing in a
        /// dimension, every notification whose parent equals the matching constant is shown.
        /// </summary>
        private const string BusinessKeyName = "BUSINESS";
        private const string IndustryKeyName = "INDUSTRY";
        private const string ProductGroupKeyName = "PRODUCT_GROUP";
        /// <summary>
        /// Last list assigned through BaseNewsItems; starts as an empty list, so
        /// GetCurrentBaseNewsItems returns an empty list before the first assignment.
        /// </summary>
        private IList<NewsContentPO> _baseNewsItems = new List<NewsContentPO>();

        /// <summary>
        /// Maps profile relationship keys to the CategoryId values of business notifications; keys
        /// without an entry are ignored by the TryGetValue lookup.
        /// </summary>
        private readonly Dictionary<string, string> _businessKeysMap = new Dictionary<string, string>
        {
            { "RelationshipPanelBuilder", "PANEL_BUILDER" },
            { "RelationshipConsultantsAndEpcs", "CONSULTANTS_EPCS" },
            { "RelationshipOriginalEquipmentManufacturer", "EQUIPMENT_MANUFACTURER" },
            { "RelationshipInstaller", "INSTALLLER" },
            { "RelationshipElectricalDistributorAndWholesaler", "ELECTRICAL_DISTRIBUTOR" },
            { "RelationshipSystemIntegratorAndContractor", "SYSTEM_INTEGRATOR" },
        };

        /// <summary>
        /// Maps profile industry keys to industry notification CategoryIds, e.g. the selection
        /// "SolarPower" matches notifications whose CategoryId is "SOLAR".
        /// </summary>
        private readonly Dictionary<string, string> _industryKeysMap = new Dictionary<string, string>
        {
            { "Buildings", "BUILDINGS" },
            { "DataCenters", "DATA_CENTERS" },
            { "OilAndGas", "OIL_GAS" },
            { "FoodAndBeverage", "FOOD_AND_BEVERAGE" },
            { "Rail", "RAIL" },
            { "SolarPower", "SOLAR" },
            { "WindPower", "WIND_POWER" },
            { "Other", "OTHER" },
            { "IndustriesMarine", "MARINE" },
            { "Local", "LOCAL" },
        };

        /// <summary>
        /// Maps profile product-group keys to product-group CategoryIds; consulted only when the
        /// user's country compares equal to India.
        /// </summary>
        private readonly Dictionary<string, string> _productGroupKeysMap = new Dictionary<string, string>
        {
            { "ProductGroupsLVProduct", "LV_PRODUCT" },
            { "ProductGroupsMVProduct", "MV_PRODUCT" },
            { "ProductGroupsHomeAndBuildingAutomation", "HOME_BUILDING_AUTOMATION" },
            { "ProductGroupsInstallationProduct", "INSTALLATION_PRODUCT" },
            { "ProductGroupsSolarAndEVCharging", "SOLAR_AND_EV" },
        };

        /// <summary>
        /// Gets a collection of news items (and socials).
        /// </summary>
        public IList<NewsContentPO> NewsItems { get; private set; } = new List<NewsContentPO>();

        /// <summary>
        /// Gets a collection of news notification items.
        /// </summary>
        public IList<NewsContentPO> NewsNotificationItems { get; private set; } = new List<NewsContentPO>();

        /// <summary>
        ///     Initializes a new instance of the <see cref="NewsCategoryContext"/> class.
        /// </summary>
        /// <param name="userCurrentSettings">The user current settings.</param>
        public NewsCategoryContext(IUserCurrentSettings userCurrentSettings = null)
        {
            if (userCurrentSettings != null)
            {
                this._userCurrentSettings = userCurrentSettings;
            }
        }

        /// <summary>
        /// Sets the base news items and divides them into news and notifications.
        /// </summary>
        public IList<NewsContentPO> BaseNewsItems
        {
            set
            {
                // The list is stored before dividing because DivideNewsIntoTypes reads
                // _baseNewsItems rather than the value; each assignment rebuilds both NewsItems
                // and NewsNotificationItems from scratch.
                this._baseNewsItems = value;
                this.DivideNewsIntoTypes();
            }
        }

        /// <summary>
        /// Featured video chosen by NewsService for the user's language; stays null unless
        /// NewsService found one with a thumbnail.
        /// </summary>
        public VideoPresentationDto VideoInfo { get; set; }

        /// <summary>
        /// Local path of that video's thumbnail, set together with VideoInfo and only when the path
        /// is not blank.
        /// </summary>
        public string VideoThumbnailImageFile { get; set; }

        /// <summary>
        /// Builds NewsItems and NewsNotificationItems from _baseNewsItems. Notifications are added
        /// in passes: fixed general categories, then industry, then business, then, for Indian
        /// users, product groups; the list order follows these passes until SortNewsItems runs.
        /// </summary>
        private void DivideNewsIntoTypes()
        {
            // Every item not flagged as a notification goes to NewsItems with no further
            // filtering, in the base list's order.
            this.NewsItems = this._baseNewsItems.Where(news => !news.Item.IsNotification).ToList();

            // The profile is read at division time, so re-assigning the same base list after a
            // profile change yields a different notification set.
            var currentProfile = Resolver.Resolve<IUserProfileService>().GetCurrentProfile();

            var newsNotifications =
                this._baseNewsItems.Where(news => news.Item.IsNotification).ToList();

            // A fresh list replaces the previous one, so notifications from an earlier division do
            // not carry over.
            this.NewsNotificationItems = new List<NewsContentPO>();

            foreach (var newsNotification in newsNotifications)
            {
                // These three category ids are shown to every user regardless of profile
                // selections.
                if (newsNotification.Item.CategoryId == "ALL")
                {
                    this.NewsNotificationItems.Add(newsNotification);
                }
                else if (newsNotification.Item.CategoryId == "NEWSOVERVIEW_SALESTOOLS")
                {
                    this.NewsNotificationItems.Add(newsNotification);
                }
                else if (newsNotification.Item.CategoryId == "NEWSOVERVIEW_MARKETINFO")
                {
                    this.NewsNotificationItems.Add(newsNotification);
                }
            }

            // With selections, only notifications whose CategoryId equals a mapped key are added;
            // e.g. keys "Rail" and "Unknown" give just "RAIL", since unmapped keys are skipped. If
            // keys exist but none map, no industry notifications are added and the parent-category
            // fallback is not used.
            if (currentProfile.SelectedIndustryKeys != null && currentProfile.SelectedIndustryKeys.Any())
            {
                var industries = new List<string>();
                foreach (var selectedIndustryKey in currentProfile.SelectedIndustryKeys)
                {
                    if (this._industryKeysMap.TryGetValue(selectedIndustryKey, out var newsCategoryKey))
                    {
                        industries.Add(newsCategoryKey);
                    }
                }

                foreach (var newsNotification in newsNotifications)
                {
                    if (industries.Contains(newsNotification.Item.CategoryId))
                    {
                        this.NewsNotificationItems.Add(newsNotification);
                    }
                }
            }
            else
            {
                // No industry selected: all notifications under the INDUSTRY parent category are
                // shown.
                foreach (var newsNotification in newsNotifications)
                {
                    if (newsNotification.Item.ParentCategoryId == IndustryKeyName)
                    {
                        this.NewsNotificationItems.Add(newsNotification);
                    }
                }
            }

            // Same rule as the industry pass, applied to relationship keys and the business map;
            // the list named industries here holds business category ids.
            if (currentProfile.SelectedRelationshipKeys != null && currentProfile.SelectedRelationshipKeys.Any())
            {
                var industries = new List<string>();
                foreach (var relationship in currentProfile.SelectedRelationshipKeys)
                {
                    if (this._businessKeysMap.TryGetValue(relationship, out var newsCategoryKey))
                    {
                        industries.Add(newsCategoryKey);
                    }
                }

                foreach (var newsNotification in newsNotifications)
                {
                    if (industries.Contains(newsNotification.Item.CategoryId))
                    {
                        this.NewsNotificationItems.Add(newsNotification);
                    }
                }
            }
            else
            {
                foreach (var newsNotification in newsNotifications)
                {
                    if (newsNotification.Item.ParentCategoryId == BusinessKeyName)
                    {
                        this.NewsNotificationItems.Add(newsNotification);
                    }
                }
            }

            // Product-group filtering runs only when settings are present and the country matches
            // India through CompareToString; other users get no product-group pass.
            if (this._userCurrentSettings != null && Countries.India.CompareToString(this._userCurrentSettings.Country))
            {
                if (currentProfile.SelectedProductGroupKeys != null && currentProfile.SelectedProductGroupKeys.Any())
                {
                    var productGroups = new List<string>();
                    foreach (var selectedProductGroupKey in currentProfile.SelectedProductGroupKeys)
                    {
                        if (this._productGroupKeysMap.TryGetValue(selectedProductGroupKey, out var newsCategoryKey))
                        {
                            productGroups.Add(newsCategoryKey);
                        }
                    }

                    foreach (var newsNotification in newsNotifications)
                    {
                        if (productGroups.Contains(newsNotification.Item.CategoryId))
                        {
                            this.NewsNotificationItems.Add(newsNotification);
                        }
                    }
                }
                else
                {
                    foreach (var newsNotification in newsNotifications)
                    {
                        if (newsNotification.Item.ParentCategoryId == ProductGroupKeyName)
                        {
                            this.NewsNotificationItems.Add(newsNotification);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sorts news items.
        /// </summary>
        public void SortNewsItems() =>
            this.NewsNotificationItems = this.NewsNotificationItems?
                .OrderByDescending(po => po.Item.IsNew)
                .ThenByDescending(po => po.Item.PublicationDate)
                .ToList();

        /// <summary>
        /// Gets current base news items.
        /// </summary>
        /// <returns>Instance of <see cref="IList{NewsContentPO}"/>.</returns>
        public IList<NewsContentPO> GetCurrentBaseNewsItems()
            => this._baseNewsItems;
    }
}
