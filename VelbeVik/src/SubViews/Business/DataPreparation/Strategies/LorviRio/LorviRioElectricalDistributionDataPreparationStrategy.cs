/*
 * Builds the page model for the LorviRio electrical distribution tab: a title, a subtitle, a
 * left-aligned image with a bottom overlay, hidden grid lines, and body text split over two
 * columns. Prepare reads no state and returns a new BusinessModel on each call, localizing every
 * string at that moment. Its Key is the value LorviRioNavElementStrategy puts on the third
 * navigation entry, so the two stay linked through the constant.
 */
using VelbeVik.Services.Language;
using System.Collections.Generic;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies.LorviRio
{
    public class LorviRioElectricalDistributionDataPreparationStrategy : BusinessDataPreparationStrategyBase,
        IBusinessDataPreparationStrategy
    {
        public const string Key = "lorviRioElectricalDistribution";

        public BusinessModel Prepare()
        {
            var result = new BusinessModel();
            // The navigation entry localizes this same title key, so the tab label and the page
            // heading show the same text.
            result.Title = LanguageExtensions.Localize("LorviRio_ElectricalDistribution");
            result.Subtitle = LanguageExtensions.Localize("LorviRio_ElectricalDistribution_Subtitle");
            result.Image = OfflineImageService.GetImagePathByConnectImageId("LorviRio_and_electrical_tab");
            result.ImageOverlayAlignment = ImageOverlayAlignment.Bottom;
            result.ImageAlignment = ImageAlignment.Left;
            result.HideGridsLine = true;

            // There are two sections, one per column: column 0 holds paragraphs 1 to 3 and column
            // 1 holds paragraphs 4 to 7. Neither sets RowIndex, so both share the default row.
            // Adding a section with a new ColumnIndex adds a column.
            result.Sections = new[]
            {
                new BusinessSection
                {
                    ColumnIndex = 0,
                    Items = new List<BusinessItem>
                    {
                        new BusinessParagraphItem
                        {
                            Paragraph = LanguageExtensions.Localize("LorviRio_ElectricalDistribution_Paragraph_1"),
                        },
                        new BusinessParagraphItem
                        {
                            Paragraph = LanguageExtensions.Localize("LorviRio_ElectricalDistribution_Paragraph_2"),
                        },
                        new BusinessParagraphItem
                        {
                            Paragraph = LanguageExtensions.Localize("LorviRio_ElectricalDistribution_Paragraph_3"),
                        },
                    },
                },
                new BusinessSection
                {
                    ColumnIndex = 1,
                    Items = new List<BusinessItem>
                    {
                        new BusinessParagraphItem
                        {
                            // Only paragraph 4 is bold. It is the first item in the right column
                            // and sets off that column's lead-in text from the plain paragraphs
                            // after it.
                            IsBold = true,
                            Paragraph = LanguageExtensions.Localize("LorviRio_ElectricalDistribution_Paragraph_4"),
                        },
                        new BusinessParagraphItem
                        {
                            Paragraph = LanguageExtensions.Localize("LorviRio_ElectricalDistribution_Paragraph_5"),
                        },
                        new BusinessParagraphItem
                        {
                            Paragraph = LanguageExtensions.Localize("LorviRio_ElectricalDistribution_Paragraph_6"),
                        },
                        new BusinessParagraphItem
                        {
                            Paragraph = LanguageExtensions.Localize("LorviRio_ElectricalDistribution_Paragraph_7"),
                        },
                    },
                },
            };

            return result;
        }
    }
}
