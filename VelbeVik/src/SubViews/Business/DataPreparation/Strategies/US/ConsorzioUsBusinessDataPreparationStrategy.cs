/*
 * Supplies the business page model for one content item in the US set. The model has a localized
 * slogan as its title, an offline image looked up by asset id with its overlay aligned left, and a
 * single section. That section stacks a description paragraph, a 50-unit spacer, a title with a
 * line, a 20-unit spacer, and an icon grid of three cells. Each cell holds an SVG icon and its own
 * list of text labels.
 */
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Image;
using System.Collections.Generic;
using ContentItemKeys = VelbeVik.Services.Navigation.RootElementNames;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies.US
{
    public class ConsorzioUsBusinessDataPreparationStrategy : BusinessDataPreparationStrategyBase, IBusinessDataPreparationStrategy
    {
        /// <summary>
        /// Public compile-time constant taken from RootElementNames; it gives the content item key
        /// for this strategy.
        /// </summary>
        public const string Key = ContentItemKeys.OurBusinessConsorzio;

        /// <summary>
        /// Builds a new model on every call. The image path comes from the service resolved in the
        /// base constructor, so that service must be registered with the resolver before this class
        /// is created.
        /// </summary>
        public BusinessModel Prepare()
        {
            return new BusinessModel
            {
                Title = "OurBusiness_ConsorzioSlogan".Localize(),
                Image = OfflineImageService.GetImagePathByConnectImageId("asset-OurBusiness10"),
                ImageOverlayAlignment = ImageOverlayAlignment.Left,
                Sections = new List<BusinessSection>
                {
                    new BusinessSection
                    {
                        // The two spacers set fixed gaps between the paragraph, the grid title and
                        // the grid. Items appear in this list order.
                        Items = new List<BusinessItem>
                        {
                            new BusinessParagraphItem {Paragraph =  "OurBusiness_ConsorzioDescription".Localize()},
                            new BusinessEmptyItem {HeightRequest = 50},
                            new BusinessTitleWithLineItem {Title = "OurBusiness_ConsorzioGridTitle".Localize()},
                            new BusinessEmptyItem {HeightRequest = 20},
                            new BusinessIconsGridItem
                            {
                                BusinessGridTextItems = new []
                                {
                                    new BusinessGridElementModel
                                    {
                                        // The highlighted red flag marks each cell's key figure.
                                        // That figure is the second label in the first two cells
                                        // and the first label in the third. The percentages and
                                        // the product name are literal strings, so they are not
                                        // localized.
                                        Icon = SvgImageProvider.OurBusinessCost,
                                        Labels = new []
                                        {
                                            new BusinessGridTextItem { Text =  "OurBusiness_CostReduced".Localize() },
                                            new BusinessGridTextItem { Text = "30%", IsHighlighted = true, IsRed = true }
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessRepair,
                                        Labels = new []
                                        {
                                            new BusinessGridTextItem { Text =  "OurBusiness_MaintanaceTimeReduced".Localize() },
                                            new BusinessGridTextItem { Text = "40%", IsHighlighted = true, IsRed = true }
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessUpload,
                                        Labels = new []
                                        {
                                            new BusinessGridTextItem { Text = "DRAVEVIO Ability™", IsHighlighted = true, IsRed = true },
                                            new BusinessGridTextItem { Text = "OurBusiness_LorviRioDescription".Localize()}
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
