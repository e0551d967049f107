/*
 * Builds the sustainable city page model: a title, a left-aligned image with a right overlay, and
 * one section of description, spacers of 50 and 20 around a headed rule, and a three-card icon
 * grid. Two grid figures are literals that bypass Localize and show identically in every language.
 * All other texts are resource keys resolved when Prepare runs, and every call returns a new
 * graph.
 */
using System.Collections.Generic;
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Image;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies.Global
{
    /// <summary>
    /// Inherits BusinessDataPreparationStrategyBase without calling its helpers, and implements
    /// IBusinessDataPreparationStrategy through Prepare.
    /// </summary>
    public class SustainableCityBusinessDataPreparationStrategy : BusinessDataPreparationStrategyBase, IBusinessDataPreparationStrategy
    {
        /// <summary>
        /// A const compiled into referencing assemblies, so those need a rebuild if it changes.
        /// </summary>
        public const string Key = "ourBusinessSustainable";

        /// <summary>
        /// Not virtual. Builds and returns a fresh model each time with no cached state.
        /// </summary>
        public BusinessModel Prepare()
        {
            // Image Left and overlay Right, the same pairing as the tunnel page.
            return new BusinessModel
            {
                Title = "OurBusiness_SustainableCityTitle".Localize(),
                Image = OfflineImageService.GetImagePathByConnectImageId("asset-OurBusiness5"),
                ImageAlignment = ImageAlignment.Left,
                ImageOverlayAlignment = ImageOverlayAlignment.Right,
                Sections = new[]
                {
                    new BusinessSection
                    {
                        // Display order: paragraph, 50 spacer, titled rule, 20 spacer, grid.
                        Items = new List<BusinessItem>
                        {
                            new BusinessParagraphItem
                            {
                                // The description is one resource string.
                                Paragraph = "OurBusiness_SustainableCityDescription".Localize()
                            },
                            new BusinessEmptyItem
                            {
                                HeightRequest = 50
                            },
                            new BusinessTitleWithLineItem
                            {
                                Title = "OurBusiness_SustainableCity".Localize()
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
                                        // Caption first, flagged value second. The two cards that
                                        // follow put their flagged literal first instead.
                                        Icon = SvgImageProvider.OurBusinessHomeBlack,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // Plain caption with neither flag set.
                                                Text = "OurBusiness_SustainableCityHomeTo".Localize()
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_SustainableCityPeople".Localize(),
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessArrowsPart,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // A literal with a space as thousands separator. It
                                                // is not localized or culture-formatted, so it reads
                                                // the same in every language.
                                                Text = "500 000",
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_SustainableCityAquare".Localize()
                                            },
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessSolar,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // The literal includes its unit, so number and unit
                                                // stay fixed across languages; only the caption
                                                // after it is localized.
                                                Text = "10 MWp",
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_SustainableCityPeak".Localize(),
                                            },
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            };
        }
    }
}
