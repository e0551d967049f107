/*
 * Prepare returns a new BusinessModel on each call with a localized title and subtitle, header
 * image asset-LorviRio10, and four sections that set only ColumnIndex 0 to 3, leaving RowIndex at
 * its BusinessSection default. The eleven paragraph keys run in order across the columns: three in
 * column 0, two in column 1, four in column 2 and two in column 3. Paragraphs 3 and 10 are the
 * only bold ones.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Services.Language;
using System.Collections.Generic;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies.LorviRio
{
    /// <summary>
    /// Builds the LorviRio real world applications page as four text columns. None of its sections
    /// is hidden on mobile.
    /// </summary>
    public class LorviRioRealWorldAppsDataPreparationStrategy : BusinessDataPreparationStrategyBase, IBusinessDataPreparationStrategy
    {
        /// <summary>
        /// The factory returns this type only for a request with exactly this string, because == on
        /// strings is an ordinal, case-sensitive comparison.
        /// </summary>
        public const string Key = "lorviRioRealWorldApps";

        /// <summary>
        /// Unlike the products page, no section sets RowIndex and no paragraph item sets a Title,
        /// so each column is plain text under the header.
        /// </summary>
        public BusinessModel Prepare()
        {
            // The ! after Localize only silences the nullable warning, so a null string is passed
            // into the model unchecked.
            return new BusinessModel
            {
                Title = "LorviRio_RealWorldApplications".Localize()!,
                Subtitle = "LorviRio_RealWorldApps_Subtitle".Localize()!,
                Image = OfflineImageService.GetImagePathByConnectImageId("asset-LorviRio10"),
                ImageOverlayAlignment = ImageOverlayAlignment.Entire,
                ImageAlignment = ImageAlignment.Top,
                HideGridsLine = true,
                Sections = new BusinessSection[]
                {
                    new BusinessSection
                    {
                        ColumnIndex = 0,
                        Items = new List<BusinessItem>
                        {
                            new BusinessParagraphItem
                            {
                                // Column 0 ends with paragraph 3 in bold, after two regular
                                // paragraphs.
                                Paragraph = "LorviRio_RealWorldApps_Paragraph_1".Localize()!
                            },
                            new BusinessParagraphItem
                            {
                                Paragraph = "LorviRio_RealWorldApps_Paragraph_2".Localize()!
                            },
                            new BusinessParagraphItem
                            {
                                Paragraph = "LorviRio_RealWorldApps_Paragraph_3".Localize()!,
                                IsBold = true
                            },
                        }
                    },
                    new BusinessSection
                    {
                        ColumnIndex = 1,
                        Items = new List<BusinessItem>
                        {
                            new BusinessParagraphItem
                            {
                                // Column 1 holds paragraphs 4 and 5, and neither of them is bold.
                                Paragraph = "LorviRio_RealWorldApps_Paragraph_4".Localize()!
                            },
                            new BusinessParagraphItem
                            {
                                Paragraph = "LorviRio_RealWorldApps_Paragraph_5".Localize()!
                            }
                        }
                    },
                    new BusinessSection
                    {
                        ColumnIndex = 2,
                        Items = new List<BusinessItem>
                        {
                            new BusinessParagraphItem
                            {
                                // Column 2 is the longest column, with paragraphs 6 to 9.
                                Paragraph = "LorviRio_RealWorldApps_Paragraph_6".Localize()!
                            },
                            new BusinessParagraphItem
                            {
                                Paragraph = "LorviRio_RealWorldApps_Paragraph_7".Localize()!
                            },
                            new BusinessParagraphItem
                            {
                                Paragraph = "LorviRio_RealWorldApps_Paragraph_8".Localize()!
                            },
                            new BusinessParagraphItem
                            {
                                Paragraph = "LorviRio_RealWorldApps_Paragraph_9".Localize()!
                            },
                        }
                    },
                    new BusinessSection
                    {
                        ColumnIndex = 3,
                        Items = new List<BusinessItem>
                        {
                            new BusinessParagraphItem
                            {
                                // Column 3 opens with paragraph 10 in bold, so the two bold
                                // paragraphs close column 0 and open column 3.
                                Paragraph = "LorviRio_RealWorldApps_Paragraph_10".Localize()!,
                                IsBold = true
                            },
                            new BusinessParagraphItem
                            {
                                Paragraph = "LorviRio_RealWorldApps_Paragraph_11".Localize()!
                            }
                        }
                    }
                }
            };
        }
    }
}
