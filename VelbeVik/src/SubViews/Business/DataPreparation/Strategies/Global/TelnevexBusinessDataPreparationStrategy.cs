/*
 * Builds the model for the page behind the "ourBusinessTelnevex" key: a title, an image with its
 * overlay on the left, and one section of description, spacers of 50 and 20 around a headed rule,
 * and a three-card icon grid. Every card has three labels, with the flagged one in the middle. One
 * of those middle values is a literal that skips Localize, while all other texts are resource keys
 * resolved inside Prepare. Each call returns a newly built graph.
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
    public class TelnevexBusinessDataPreparationStrategy : BusinessDataPreparationStrategyBase, IBusinessDataPreparationStrategy
    {
        /// <summary>
        /// A const, so its value is compiled into referencing assemblies and changing it requires
        /// rebuilding them.
        /// </summary>
        public const string Key = "ourBusinessTelnevex";

        /// <summary>
        /// Not virtual. No state is kept between calls, so each result is independent.
        /// </summary>
        public BusinessModel Prepare()
        {
            // Only the overlay alignment is set, to Left. ImageAlignment is not assigned and keeps
            // the BusinessModel default.
            return new BusinessModel
            {
                Title = "OurBusiness_TelnevexFerentinoTitle".Localize(),
                Image = OfflineImageService.GetImagePathByConnectImageId("asset-OurBusiness6"),
                ImageOverlayAlignment = ImageOverlayAlignment.Left,
                Sections = new[]
                {
                    new BusinessSection
                    {
                        // Display order: paragraph, 50 spacer, titled rule, 20 spacer, grid. Move
                        // spacers with the blocks they separate.
                        Items = new List<BusinessItem>
                        {
                            new BusinessParagraphItem
                            {
                                // A single resource string for the description.
                                Paragraph = "OurBusiness_TelnevexDescription".Localize()
                            },
                            new BusinessEmptyItem
                            {
                                HeightRequest = 50
                            },
                            new BusinessTitleWithLineItem
                            {
                                Title = "OurBusiness_TelnevexFerentino".Localize()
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
                                        // Caption, flagged value, trailing caption: the same
                                        // three-slot order on all three cards here, so adding or
                                        // dropping a label changes which one falls in the stressed
                                        // middle slot.
                                        Icon = SvgImageProvider.OurBusinessCupcake,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // Lead-in caption with neither flag set.
                                                Text = "OurBusiness_TelnevexProducting".Localize()
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_TelnevexTones".Localize(),
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_TelnevexOfIcecreams".Localize()
                                            },
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessPowerswitch,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // The middle label is the literal "2000 KW", shown
                                                // unchanged in every language. The localized
                                                // captions on either side must read correctly around
                                                // that fixed text in each translation.
                                                Text = "OurBusiness_TelnevexPhotovoltaic".Localize()
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "2000 KW",
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_TelnevexOfPower".Localize()
                                            },
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessFactory,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // The last card keeps the three-slot order, with
                                                // only the middle label flagged.
                                                Text = "OurBusiness_TelnevexEquals".Localize()
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_TelnevexAround".Localize(),
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_TelnevexOfFactoryElectricity".Localize()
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
