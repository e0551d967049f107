/*
 * Supplies the business page model for another content item in the US set. The model has a
 * localized slogan, an offline image with its overlay aligned to the bottom, and one section. That
 * section holds a description paragraph, spacers of 50 and 20 units around a title with a line,
 * and a three-cell icon grid. Unlike the similar strategy beside it, every grid text here, figures
 * included, comes from localized resource keys, so translations can change the numbers shown. The
 * content item key is exposed as a constant for matching.
 */
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Image;
using System.Collections.Generic;
using ContentItemKeys = VelbeVik.Services.Navigation.RootElementNames;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies.US
{
    public class ElectrifyAmericaUsBusinessDataPreparationStrategy : BusinessDataPreparationStrategyBase, IBusinessDataPreparationStrategy
    {
        /// <summary>
        /// Public compile-time constant taken from RootElementNames; it holds the content item key
        /// for this model.
        /// </summary>
        public const string Key = ContentItemKeys.OurBusinessElectrifyAmerica;

        /// <summary>
        /// Creates a new model on each call. The image lookup depends on the offline image service
        /// resolved when the base class was constructed.
        /// </summary>
        public BusinessModel Prepare()
        {
            return new BusinessModel
            {
                Title = "OurBusiness_ElectrifyAmericaSlogan".Localize(),
                Image = OfflineImageService.GetImagePathByConnectImageId("asset-OurBusiness11"),
                ImageOverlayAlignment = ImageOverlayAlignment.Bottom,
                Sections = new List<BusinessSection>
                {
                    new BusinessSection
                    {
                        // Spacer heights of 50 and 20 units separate the description, the grid
                        // title and the grid, and the items appear in this list order.
                        Items = new List<BusinessItem>
                        {
                            new BusinessParagraphItem {Paragraph =  "OurBusiness_ElectrifyAmericaDescription".Localize()},
                            new BusinessEmptyItem {HeightRequest = 50},
                            new BusinessTitleWithLineItem {Title = "OurBusiness_ElectrifyAmerica".Localize()},
                            new BusinessEmptyItem {HeightRequest = 20},
                            new BusinessIconsGridItem
                            {
                                BusinessGridTextItems = new []
                                {
                                    new BusinessGridElementModel
                                    {
                                        // Within each cell, the labels flagged highlighted and red
                                        // carry the emphasized figure, and its position varies. It
                                        // comes first in this cell, second in the next, and in the
                                        // middle of the three-label last cell.
                                        Icon = SvgImageProvider.OurBusinessMoneyCash,
                                        Labels = new []
                                        {
                                            new BusinessGridTextItem { Text =  "OurBusiness_TwoBillion".Localize(), IsHighlighted = true, IsRed = true },
                                            new BusinessGridTextItem { Text = "OurBusiness_ElectricCarInvestments".Localize() }
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessTimeEfficiency,
                                        Labels = new []
                                        {
                                            new BusinessGridTextItem { Text =  "OurBusiness_TerraHpStations".Localize() },
                                            new BusinessGridTextItem { Text = "OurBusiness_LessThanFifteenMins".Localize(), IsHighlighted = true, IsRed = true }
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessPowerCharger,
                                        Labels = new []
                                        {
                                            new BusinessGridTextItem { Text =  "OurBusiness_DravevioHasInstalled".Localize() },
                                            new BusinessGridTextItem { Text = "OurBusiness_ChargersCount".Localize(), IsHighlighted = true, IsRed = true },
                                            new BusinessGridTextItem { Text = "OurBusiness_SixtyCountries".Localize()}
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
