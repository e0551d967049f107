/*
 * Builds the model for the page behind the "ourBusinessMns" key: a title, an image with a bottom
 * overlay, and one section of description, spacers of 50 and 20 around a headed rule, and a
 * three-card icon grid. All texts are resource keys resolved through Localize inside Prepare.
 * Nothing is cached, so each call gives a new graph. ImageAlignment is never assigned, so the
 * image position is whatever BusinessModel defaults to.
 */
using System.Collections.Generic;
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Image;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies.Global
{
    /// <summary>
    /// Inherits BusinessDataPreparationStrategyBase without using its helpers, and implements
    /// IBusinessDataPreparationStrategy through Prepare.
    /// </summary>
    public class MnsBusinessDataPreparationStrategy : BusinessDataPreparationStrategyBase, IBusinessDataPreparationStrategy
    {
        /// <summary>
        /// A const compiled into callers, so changing it needs a rebuild of referencing assemblies.
        /// It differs from each sibling's Key.
        /// </summary>
        public const string Key = "ourBusinessMns";

        /// <summary>
        /// Not virtual, so subclasses cannot replace this layout. Every call builds a new model.
        /// </summary>
        public BusinessModel Prepare()
        {
            // Only ImageOverlayAlignment is set. Unlike most sibling pages, the image alignment is
            // not given and stays at the model default.
            return new BusinessModel
            {
                Title = "OurBusiness_MnsTitle".Localize(),
                Image = OfflineImageService.GetImagePathByConnectImageId("asset-OurBusiness4"),
                ImageOverlayAlignment = ImageOverlayAlignment.Bottom,
                Sections = new[]
                {
                    new BusinessSection
                    {
                        // Render order: paragraph, 50 spacer, titled rule, 20 spacer, grid. Keep
                        // each spacer with the block it separates when reordering.
                        Items = new List<BusinessItem>
                        {
                            new BusinessParagraphItem
                            {
                                // One resource string for the whole description.
                                Paragraph = "OurBusiness_MnsDescription".Localize()
                            },
                            new BusinessEmptyItem
                            {
                                HeightRequest = 50
                            },
                            new BusinessTitleWithLineItem
                            {
                                Title = "OurBusiness_Mns".Localize()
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
                                        // Three labels in the order caption, flagged value,
                                        // trailing qualifier. The wrench card below repeats this
                                        // shape, while the arrows card drops the qualifier.
                                        Icon = SvgImageProvider.OurBusinessCost,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // Plain caption with neither flag set, taking
                                                // BusinessGridTextItem defaults.
                                                Text = "OurBusiness_MnsCostSavings".Localize()
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_MnsCostSavingsUpTo".Localize(),
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_MnsCostSavingsFor".Localize()
                                            },
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessArrows,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // Two labels only: caption, then flagged value.
                                                // There is no trailing qualifier on this card.
                                                Text = "OurBusiness_MnsSpaceSavings".Localize()
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_MnsSpaceSavingsUpTo".Localize(),
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessWrench,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // Same three-label order as the cost card: caption,
                                                // flagged value, qualifier.
                                                Text = "OurBusiness_MnsTimeSavings".Localize()
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_MnsTimeSavingsUpTo".Localize(),
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_MnsTimeSavingsFor".Localize()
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
