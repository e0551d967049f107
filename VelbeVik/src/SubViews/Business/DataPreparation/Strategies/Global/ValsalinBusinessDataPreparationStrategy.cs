/*
 * Builds the page model for the Valsalin dome business page: a title, a header image with its
 * overlay at the bottom, and one section that stacks a description, a titled line and a three-card
 * icon grid. Prepare takes no input and keeps no state, so each call returns a new BusinessModel
 * with every string localized at that moment.
 */
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Image;
using System.Collections.Generic;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies.Global
{
    public class ValsalinBusinessDataPreparationStrategy : BusinessDataPreparationStrategyBase,
        IBusinessDataPreparationStrategy
    {
        /// <summary>
        /// Public string that identifies this page; any code that uses the value directly instead
        /// of this constant has to change with it.
        /// </summary>
        public const string Key = "ourBusinessValsalin";

        public BusinessModel Prepare()
        {
            var result = new BusinessModel();
            result.Title = LanguageExtensions.Localize("OurBusiness_ValsalinDomeTitle");
            // The image is resolved by asset id through OfflineImageService rather than by a path
            // written here.
            result.Image = OfflineImageService.GetImagePathByConnectImageId("asset-OurBusiness8");
            result.ImageOverlayAlignment = ImageOverlayAlignment.Bottom;

            // A single section that sets neither ColumnIndex nor RowIndex, so both stay at their
            // defaults.
            result.Sections = new[]
            {
                new BusinessSection
                {
                    // Spacers of 50 and 20 separate the description from the titled line and the
                    // titled line from the grid; HeightRequest is the only value they set.
                    Items = new List<BusinessItem>
                    {
                        new BusinessParagraphItem {Paragraph = LanguageExtensions.Localize("OurBusiness_ValsalinDomeDescription")},
                        new BusinessEmptyItem {HeightRequest = 50},
                        new BusinessTitleWithLineItem {Title = LanguageExtensions.Localize("OurBusiness_ValsalinDome")},
                        new BusinessEmptyItem {HeightRequest = 20},
                        new BusinessIconsGridItem
                        {
                            BusinessGridTextItems = new[]
                            {
                                new BusinessGridElementModel
                                {
                                    // Each card pairs an icon with a sequence of labels, and the
                                    // label flagged IsHighlighted and IsRed carries the key
                                    // figure. The first two cards both open with the same MoreThan
                                    // label and highlight their middle label. The third card has
                                    // only two labels and highlights the first one.
                                    Icon = SvgImageProvider.OurBusinessPerson,
                                    Labels = new[]
                                    {
                                        new BusinessGridTextItem {Text = LanguageExtensions.Localize("OurBusiness_ValsalinDomeMoreThan")},
                                        new BusinessGridTextItem {Text = LanguageExtensions.Localize("OurBusiness_ValsalinDomePeople"), IsHighlighted = true, IsRed = true},
                                        new BusinessGridTextItem {Text = LanguageExtensions.Localize("OurBusiness_ValsalinDomeVisitors")},
                                    }
                                },
                                new BusinessGridElementModel
                                {
                                    Icon = SvgImageProvider.OurBusinessPeople,
                                    Labels = new[]
                                    {
                                        new BusinessGridTextItem {Text = LanguageExtensions.Localize("OurBusiness_ValsalinDomeMoreThan")},
                                        new BusinessGridTextItem {Text = LanguageExtensions.Localize("OurBusiness_ValsalinDomeShows"), IsHighlighted = true, IsRed = true},
                                        new BusinessGridTextItem {Text = LanguageExtensions.Localize("OurBusiness_ValsalinDomePerYear")},
                                    }
                                },
                                new BusinessGridElementModel
                                {
                                    Icon = SvgImageProvider.OurBusinessEarthing,
                                    Labels = new[]
                                    {
                                        new BusinessGridTextItem {Text = LanguageExtensions.Localize("OurBusiness_ValsalinDomeWatts"), IsHighlighted = true, IsRed = true},
                                        new BusinessGridTextItem {Text = LanguageExtensions.Localize("OurBusiness_ValsalinDomeWattsDescription")},
                                    }
                                },
                            }
                        },
                    }
                }
            };

            return result;
        }
    }
}
