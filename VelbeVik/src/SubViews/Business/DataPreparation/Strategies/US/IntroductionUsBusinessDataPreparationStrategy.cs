/*
 * Builds the US introduction page as one BusinessModel with a localized title, an image from the
 * inherited offline image service and one long section. It uses both base helpers.
 * CreateSeparatedText merges three description resources into one paragraph. CreateDotListing
 * turns the resources of each market group into one bullet string, placing the bullet according to
 * the right-to-left setting read at call time. The model is created on each Prepare call, so the
 * language and text direction are read at that moment and are not kept from an earlier call.
 */
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Image;
using System.Collections.Generic;
using ContentItemKeys = VelbeVik.Services.Navigation.RootElementNames;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies.US
{
    /// <summary>
    /// US edition introduction page. The overlay is hidden and the image is aligned to the right.
    /// </summary>
    public class IntroductionUsBusinessDataPreparationStrategy : BusinessDataPreparationStrategyBase, IBusinessDataPreparationStrategy
    {
        /// <summary>
        /// Must match the introduction key, which is the first entry in both navigation lists.
        /// </summary>
        public const string Key = ContentItemKeys.OurBusinessIntroduction;

        /// <summary>
        /// A long page built from a paragraph, a text with a line, an overview title, a five-cell
        /// figure grid, a positioned-markets list and a closing slogan.
        /// </summary>
        public BusinessModel Prepare()
        {
            // The items render in this order: the joined paragraph, spacing of 20, a text with a
            // line, spacing of 40, a title with a subtitle, spacing of 20, a grid of five cells,
            // spacing of 20, a lined title, spacing of 20, three bullet groups and the closing
            // slogan. The groups have two, three and three labels. With left-to-right text and
            // translations r and s present, the first group's labels become "• r\n• s\n". When any
            // description part is present, the joined paragraph ends in "\n\n", so a blank line
            // sits above the first 20 spacing. This page sets HideOverlay and gives no overlay
            // alignment.
            return new BusinessModel
            {
                Title = "OurBusiness_IntroductionTitle".Localize(),
                Image = OfflineImageService.GetImagePathByConnectImageId("asset-OurBusiness12"),
                ImageAlignment = ImageAlignment.Right,
                HideOverlay = true,
                Sections = new List<BusinessSection>
                {
                    new BusinessSection
                    {
                        // The three description parts are joined with blank lines, and empty
                        // translations are dropped. For example, if the second part is empty the
                        // result is "p1\n\np3\n\n".
                        Items = new List<BusinessItem>
                        {
                            new BusinessParagraphItem {Paragraph =  CreateSeparatedText("OurBusiness_IntroductionDescription_1".Localize(), "OurBusiness_IntroductionDescription_2".Localize(), "OurBusiness_IntroductionDescription_3".Localize())},
                            new BusinessEmptyItem {HeightRequest = 20},
                            new BusinessTextWithLineItem {Title = "OurBusiness_IntroductionAdditionalDescription".Localize()},
                            new BusinessEmptyItem {HeightRequest = 40},
                            new BusinessTitleItem {Title = "OurBusiness_OverviewTitle".Localize(), Subtitle = "OurBusiness_OverviewDescription".Localize() },
                            new BusinessEmptyItem {HeightRequest = 20},
                            new BusinessIconsGridItem
                            {
                                BusinessGridTextItems = new []
                                {
                                    new BusinessGridElementModel
                                    {
                                        // Figures such as "#2", "56,000" and "+190" are literal
                                        // strings that are not localized, while the remaining
                                        // figures come from resources.
                                        Icon = SvgImageProvider.OurBusinessGlobe,
                                        Labels = new []
                                        {
                                            new BusinessGridTextItem { Text =  "#2", IsHighlighted = true, IsRed = true },
                                            new BusinessGridTextItem { Text = "OurBusiness_PlaceInElectrification".Localize() }
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessPeople,
                                        Labels = new []
                                        {
                                            new BusinessGridTextItem { Text =  "56,000", IsHighlighted = true, IsRed = true },
                                            new BusinessGridTextItem { Text = "OurBusiness_EmployeesWorldwide".Localize() }
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessFactory,
                                        Labels = new []
                                        {
                                            new BusinessGridTextItem { Text = "+190", IsHighlighted = true, IsRed = true },
                                            new BusinessGridTextItem { Text = "OurBusiness_ManufacturesGlobally".Localize() }
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessLaptop,
                                        Labels = new []
                                        {
                                            new BusinessGridTextItem { Text =  "OurBusiness_ProductsDeliverCount".Localize(), IsHighlighted = true, IsRed = true },
                                            new BusinessGridTextItem { Text = "OurBusiness_ProductsDelivered".Localize()}
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessMoneyBag,
                                        Labels = new []
                                        {
                                            new BusinessGridTextItem { Text =  "OurBusiness_RevenueValue".Localize(), IsHighlighted = true, IsRed = true },
                                            new BusinessGridTextItem { Text = "OurBusiness_2017Revenue".Localize()}
                                        }
                                    }
                                }
                            },
                            new BusinessEmptyItem {HeightRequest = 20},
                            new BusinessTitleWithLineItem { Title =  "OurBusiness_OverviewWellPositioned".Localize()},
                            new BusinessEmptyItem {HeightRequest = 20},
                            new BusinessTextListWithTitleItem
                            {
                                Items = new List<BusinessTextListWithTitleItemSingleItem>
                                {
                                    new BusinessTextListWithTitleItemSingleItem
                                    {
                                        // Each group's labels are combined into one bullet string
                                        // that follows the right-to-left setting. Any item whose
                                        // translation is empty is left out of the list.
                                        Title = "OurBusiness_OverviewUtilities".Localize(),
                                        Labels =  CreateDotListing("OurBusiness_OverviewDataRenewablePower".Localize(), "OurBusiness_OverviewSmartDistribution".Localize())
                                    },
                                    new BusinessTextListWithTitleItemSingleItem
                                    {
                                        Title = "OurBusiness_OverviewIndustry".Localize(),
                                        Labels =  CreateDotListing("OurBusiness_OverviewPowerDistrubution".Localize(), "OurBusiness_OverviewPowerQuality".Localize(), "OurBusiness_OverviewPowerSafety".Localize())
                                    },
                                    new BusinessTextListWithTitleItemSingleItem
                                    {
                                        Title = "OurBusiness_OverviewTransport".Localize(),
                                        Labels =  CreateDotListing("OurBusiness_OverviewPowerElectrification".Localize(), "OurBusiness_OverviewPowerTransportElectrification".Localize(), "OurBusiness_OverviewDataCenters".Localize())
                                    }
                                }
                            },
                            new BusinessEmptyItem {HeightRequest = 20},
                            new BusinessParagraphItem {Paragraph =  "OurBusiness_OverviewSlogan".Localize()},
                        }
                    }
                }
            };
        }
    }
}
