/*
 * Builds the model for one business page: a title, an image looked up by asset id, and one section
 * whose items render in list order, from a description paragraph through spacing and a headed rule
 * to a grid of four icon cards. Prepare keeps no state and runs Localize on every resource key
 * inside the call, so text is resolved when Prepare runs rather than when the class loads. The
 * literal "899" goes into the grid as written.
 */
using System.Collections.Generic;
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Image;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies.Global
{
    /// <summary>
    /// Inherits BusinessDataPreparationStrategyBase but calls none of its helpers. Prepare is what
    /// satisfies IBusinessDataPreparationStrategy, so callers can use this class interchangeably
    /// with the sibling page builders.
    /// </summary>
    public class GotthardBusinessDataPreparationStrategy : BusinessDataPreparationStrategyBase, IBusinessDataPreparationStrategy
    {
        /// <summary>
        /// Being const, this value is copied into every assembly that references it when that
        /// assembly compiles, so changing it means rebuilding those callers. Each sibling strategy
        /// here declares its own distinct "ourBusiness..." value.
        /// </summary>
        public const string Key = "ourBusinessGotthard";

        /// <summary>
        /// Nothing is cached, so each call returns a new object graph that a caller can change
        /// without affecting later calls.
        /// </summary>
        public BusinessModel Prepare()
        {
            // ImageAlignment and ImageOverlayAlignment are set independently; here the image is
            // Left and the overlay Right.
            return new BusinessModel
            {
                Title = "OurBusiness_GotthardTunnelTitle".Localize(),
                Image = OfflineImageService.GetImagePathByConnectImageId("asset-OurBusiness3"),
                ImageAlignment = ImageAlignment.Left,
                ImageOverlayAlignment = ImageOverlayAlignment.Right,
                Sections = new[]
                {
                    new BusinessSection
                    {
                        // List order is display order: paragraph, a 50 spacer, titled rule, a 20
                        // spacer, icon grid. Move each spacer together with the block it
                        // separates, or the gaps end up in the wrong place.
                        Items = new List<BusinessItem>
                        {
                            new BusinessParagraphItem
                            {
                                // The description is a single resource string, not assembled from
                                // parts.
                                Paragraph = "OurBusiness_GotthardTunnelDescription".Localize()
                            },
                            new BusinessEmptyItem
                            {
                                HeightRequest = 50
                            },
                            new BusinessTitleWithLineItem
                            {
                                Title = "OurBusiness_GotthardBaseTunel".Localize()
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
                                        // Each card pairs one icon with an ordered label array,
                                        // and the label with both IsHighlighted and IsRed set is
                                        // the stressed one. Its position differs by card: second
                                        // on the temperature and humidity cards, first on the
                                        // protection and switchgear cards, so reordering labels
                                        // changes which line is stressed.
                                        Icon = SvgImageProvider.OurBusinessThermo,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // Neither flag is set, so this label keeps
                                                // BusinessGridTextItem's defaults for them.
                                                Text = "OurBusiness_AirTemperatures".Localize()
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_OverDegrees".Localize(),
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessDrops,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // Same shape as the card above: plain caption, then
                                                // flagged value.
                                                Text = "OurBusiness_Humidity".Localize()
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_HumidityUpTo".Localize(),
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessSecurity,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // The flagged label comes first and the plain
                                                // caption follows, the reverse of the two cards
                                                // above.
                                                Text = "OurBusiness_OverCableProtection".Localize(),
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_CableProtection".Localize(),
                                            },
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessSwitchgear,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // A literal rather than a resource key, so it shows
                                                // unchanged in every language; only the caption
                                                // beside it is localized.
                                                Text = "899",
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_MediumVoltageSwitchgears".Localize(),
                                            },
                                        }
                                    },

                                }
                            }
                        }
                    }
                }
            };
        }
    }
}
