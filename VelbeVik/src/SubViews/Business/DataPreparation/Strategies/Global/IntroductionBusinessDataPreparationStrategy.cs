/*
 * Builds the introduction page model: an image on the right with its overlay hidden, and one
 * section running from a three-part paragraph through a titled overview, a four-card icon grid, a
 * headed rule and a three-group listing to a closing slogan paragraph. Unlike the other builders
 * shown, it uses both base-class helpers: CreateSeparatedText for the opening paragraph and
 * CreateDotListing for each group's labels. Prepare keeps no state, resolves every resource key
 * through Localize on each call, and returns a new graph each time.
 */
using System.Collections.Generic;
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Image;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies.Global
{
    /// <summary>
    /// Depends on BusinessDataPreparationStrategyBase for CreateSeparatedText and CreateDotListing.
    /// The sibling strategies inherit the same base without calling either helper.
    /// </summary>
    public class IntroductionBusinessDataPreparationStrategy : BusinessDataPreparationStrategyBase, IBusinessDataPreparationStrategy
    {
        /// <summary>
        /// A const, so referencing assemblies compile its value in and must be rebuilt if it
        /// changes. It differs from every sibling strategy's Key.
        /// </summary>
        public const string Key = "ourBusinessIntroduction";

        /// <summary>
        /// Not virtual, so a subclass cannot replace this layout the way it can for the
        /// miniature-breaker strategy.
        /// </summary>
        public BusinessModel Prepare()
        {
            // Sets HideOverlay instead of an ImageOverlayAlignment, so the overlay alignment keeps
            // whatever default BusinessModel declares, while the image is placed Right.
            return new BusinessModel
            {
                Title = "OurBusiness_IntroductionTitle".Localize(),
                Image = OfflineImageService.GetImagePathByConnectImageId("asset-OurBusiness2"),
                ImageAlignment = ImageAlignment.Right,
                HideOverlay = true,
                Sections = new[]
                {
                    new BusinessSection
                    {
                        // Items render in this order, with spacers of 20, 40, 20, 20 and 20
                        // between blocks. The 40 gap before the overview title is the only one of
                        // that size on the page, so keep it with that title if blocks move.
                        Items = new List<BusinessItem>
                        {
                            new BusinessParagraphItem
                            {
                                // The three parts are localized one by one and passed in order 1,
                                // 2, 3, and the base class decides how they are combined. Adding a
                                // fourth part means adding both a key and an argument here.
                                Paragraph = CreateSeparatedText("OurBusiness_IntroductionDescription_1".Localize(), "OurBusiness_IntroductionDescription_2".Localize(), "OurBusiness_IntroductionDescription_3".Localize())
                            },
                            new BusinessEmptyItem
                            {
                                HeightRequest = 20
                            },
                            new BusinessTextWithLineItem
                            {
                                Title = "OurBusiness_IntroductionAdditionalDescription".Localize()
                            },
                            new BusinessEmptyItem
                            {
                                HeightRequest = 40
                            },
                            new BusinessTitleItem
                            {
                                Title = "OurBusiness_OverviewTitle".Localize(),
                                Subtitle = "OurBusiness_OverviewDescription".Localize()
                            },
                            new BusinessEmptyItem
                            {
                                HeightRequest = 20
                            },
                            new BusinessIconsGridItem
                            {
                                BusinessGridTextItems = new[]
                                {
                                    new BusinessGridElementModel
                                    {
                                        // Same card pattern as the grid pages: one icon and an
                                        // ordered label array, with the label carrying both
                                        // IsHighlighted and IsRed as the stressed line.
                                        Icon = SvgImageProvider.OurBusinessPeople,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // A literal with its tilde kept. It is not a
                                                // resource key, so it shows the same in every
                                                // language and gets no culture-specific digit
                                                // grouping.
                                                Text = "~48000",
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_OverviewEmployees".Localize(),
                                            },
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessChart,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // The flagged figure leads here and the plain
                                                // caption follows.
                                                Text = "OurBusiness_OverviewBillions".Localize(),
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_OverviewRevenue".Localize(),
                                            },
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessGlobe,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // On this card the order is reversed: plain caption
                                                // first, flagged label second. Swapping the two
                                                // changes which line is stressed.
                                                Text = "OurBusiness_OverviewPresentIn".Localize(),
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_OverviewCountries".Localize(),
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessBuildings,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // Flagged label first again, matching the first two
                                                // cards rather than the globe card.
                                                Text = "OurBusiness_OverviewManufacturingSities".Localize(),
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_OverviewDelivering".Localize(),
                                            },
                                        }
                                    }
                                }
                            },
                            new BusinessEmptyItem
                            {
                                HeightRequest = 20
                            },
                            new BusinessTitleWithLineItem
                            {
                                Title = "OurBusiness_OverviewWellPositioned".Localize(),
                            },
                            new BusinessEmptyItem
                            {
                                HeightRequest = 20
                            },
                            new BusinessTextListWithTitleItem
                            {
                                Items = new List<BusinessTextListWithTitleItemSingleItem>
                                {
                                    new BusinessTextListWithTitleItemSingleItem
                                    {
                                        // Each group pairs a localized title with labels built by
                                        // CreateDotListing. The helper is called with two
                                        // arguments here and three in the next two groups, so it
                                        // accepts a variable number of strings; label order
                                        // follows argument order.
                                        Title = "OurBusiness_OverviewUtilities".Localize(),
                                        Labels = CreateDotListing( "OurBusiness_OverviewDataRenewablePower".Localize(), "OurBusiness_OverviewSmartDistribution".Localize())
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
                            new BusinessEmptyItem
                            {
                                HeightRequest = 20
                            },
                            new BusinessParagraphItem
                            {
                                Paragraph = "OurBusiness_OverviewSlogan".Localize()
                            },
                        }
                    }
                }
            };
        }
    }
}
