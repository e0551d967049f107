/*
 * Builds the US Gotthard tunnel page as one BusinessModel. It has a localized header, an image
 * path from the offline image service that the base class resolves, and a single section whose
 * items render top to bottom: a description paragraph, spacing, a lined grid title, spacing and an
 * icon grid. Prepare creates the whole model again on each call, so the texts match the language
 * that is current at that moment. Nothing is stored between calls except the inherited service
 * reference.
 */
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Image;
using System.Collections.Generic;
using ContentItemKeys = VelbeVik.Services.Navigation.RootElementNames;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies.US
{
    /// <summary>
    /// US edition page for the Gotthard tunnel, with the image on the left and the overlay on the
    /// right.
    /// </summary>
    public class GotthardUsBusinessDataPreparationStrategy : BusinessDataPreparationStrategyBase, IBusinessDataPreparationStrategy
    {
        /// <summary>
        /// Must match the Gotthard navigation key, which both the US and the global lists use.
        /// </summary>
        public const string Key = ContentItemKeys.OurBusinessGotthard;

        /// <summary>
        /// Builds a four-cell icon grid. Each cell has one highlighted label and one plain label.
        /// </summary>
        public BusinessModel Prepare()
        {
            // The header image is looked up by its asset id through OfflineImageService. That
            // field is set in the base constructor, so this strategy needs IOfflineImagesService
            // registered with the resolver before it is created. The grid title uses the same
            // resource key as the Gotthard navigation entry, so the menu label and the heading
            // above the grid show identical text. The figure 899 in the last cell is a literal and
            // stays the same in every language, while the other highlighted figures are looked up
            // as resources.
            return new BusinessModel
            {
                Title = "OurBusiness_GotthardTunnelTitle".Localize(),
                Image = OfflineImageService.GetImagePathByConnectImageId("asset-OurBusiness3"),
                ImageAlignment = ImageAlignment.Left,
                ImageOverlayAlignment = ImageOverlayAlignment.Right,
                Sections = new List<BusinessSection>
                {
                    new BusinessSection
                    {
                        // Items render in list order. The empty items with heights of 50 and 20
                        // serve only as spacing.
                        Items = new List<BusinessItem>
                        {
                            new BusinessParagraphItem {Paragraph =  "OurBusiness_GotthardTunnelDescription".Localize()},
                            new BusinessEmptyItem {HeightRequest = 50},
                            new BusinessTitleWithLineItem {Title = "OurBusiness_GotthardBaseTunel".Localize()},
                            new BusinessEmptyItem {HeightRequest = 20},
                            new BusinessIconsGridItem
                            {
                                BusinessGridTextItems = new []
                                {
                                    new BusinessGridElementModel
                                    {
                                        // In each cell the highlighted label may come first or
                                        // second. The position of IsHighlighted follows how each
                                        // sentence reads.
                                        Icon = SvgImageProvider.OurBusinessThermo,
                                        Labels = new []
                                        {
                                            new BusinessGridTextItem { Text =  "OurBusiness_AirTemperatures".Localize(), IsHighlighted = true, IsRed = true },
                                            new BusinessGridTextItem { Text = "OurBusiness_OverDegrees".Localize() }
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessDrops,
                                        Labels = new []
                                        {
                                            new BusinessGridTextItem { Text =  "OurBusiness_Humidity".Localize() },
                                            new BusinessGridTextItem { Text = "OurBusiness_HumidityUpTo".Localize(), IsHighlighted = true, IsRed = true }
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessSecurity,
                                        Labels = new []
                                        {
                                            new BusinessGridTextItem { Text =  "OurBusiness_OverCableProtection".Localize(), IsHighlighted = true, IsRed = true },
                                            new BusinessGridTextItem { Text = "OurBusiness_CableProtection".Localize() }
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessSwitchgear,
                                        Labels = new []
                                        {
                                            new BusinessGridTextItem { Text =  "899", IsHighlighted = true, IsRed = true },
                                            new BusinessGridTextItem { Text = "OurBusiness_MediumVoltageSwitchgears".Localize()}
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
