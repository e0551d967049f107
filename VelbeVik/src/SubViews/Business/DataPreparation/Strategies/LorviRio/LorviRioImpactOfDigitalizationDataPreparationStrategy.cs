/*
 * Builds the page model for the LorviRio impact of digitalization tab, whose sections are placed
 * on a grid by ColumnIndex and RowIndex. The default row holds an icon grid in column 0 and
 * paragraphs in columns 1 and 2. Row 1 holds two paragraphs, an empty cell, and an ellipse of five
 * icons with labels. Prepare reads no state; each call builds a new BusinessModel and localizes
 * all text except three numeric labels, which are literals.
 */
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Image;
using System.Collections.Generic;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies.LorviRio
{
    public class LorviRioImpactOfDigitalizationDataPreparationStrategy : BusinessDataPreparationStrategyBase,
        IBusinessDataPreparationStrategy
    {
        /// <summary>
        /// LorviRioNavElementStrategy uses this key for the first navigation entry.
        /// </summary>
        public const string Key = "lorviRioImpactOfDigitalization";

        public BusinessModel Prepare()
        {
            var result = new BusinessModel();
            // The first navigation entry localizes this same title key, so its label and this
            // heading match.
            result.Title = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalization");
            result.Subtitle = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalizationSubtitle");
            // The image is looked up by asset id, not by a path.
            result.Image = OfflineImageService.GetImagePathByConnectImageId("digital_impact_tab");
            // Here the overlay covers the entire image and the image sits at the top. The other
            // LorviRio pages use a bottom overlay with a left or right image.
            result.ImageOverlayAlignment = ImageOverlayAlignment.Entire;
            result.ImageAlignment = ImageAlignment.Top;
            result.HideGridsLine = true;

            // The section entries are not in row-then-column order, so each entry's grid position
            // is given only by its RowIndex and ColumnIndex. Keep both values with an entry if you
            // move it. Entries that omit RowIndex, such as this first one and the column 1 and
            // column 2 paragraph sections, stay in the default row.
            result.Sections = new[]
            {
                new BusinessSection
                {
                    // Column 0 of the default row holds only the icon grid. Row 1 below it is
                    // split three ways. The section with no ColumnIndex carries paragraphs 1 and 2
                    // and sets IgnoreColumnsHeightInRow. The column 1 cell holds nothing but a
                    // BusinessEmptyItem with no HeightRequest, and it builds its Items as an
                    // array, which the property accepts as it does a List. The column 2 cell holds
                    // a 20-high spacer and the ellipse, and it also sets IgnoreColumnsHeightInRow.
                    ColumnIndex = 0,
                    Items = new List<BusinessItem>
                    {
                        new BusinessIconsGridItem
                        {
                            // There are four cards, each an icon over three labels: a highlighted
                            // red figure, a bold red line and a bold plain line. The first three
                            // figures are hard-coded strings, so they read the same in every
                            // language. The fourth card takes its highlighted text from a resource
                            // key instead, following the same three-label pattern.
                            BusinessGridTextItems = new[]
                            {
                                new BusinessGridElementModel
                                {
                                    // Icons mix LorviRio and OurBusiness images from
                                    // SvgImageProvider. OurBusinessLaptop appears again on the
                                    // ellipse's Store entry, and OurBusinessPeople on its
                                    // Communicate entry.
                                    Icon = SvgImageProvider.LorviRioElevator,
                                    Labels = new[]
                                    {
                                        new BusinessGridTextItem { Text = "1784", IsRed = true, IsHighlighted = true },
                                        new BusinessGridTextItem { Text = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalizationInfo_1_1"), IsRed = true, IsBold = true },
                                        new BusinessGridTextItem { Text = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalizationInfo_1_2"), IsBold = true }
                                    }
                                },
                                new BusinessGridElementModel
                                {
                                    Icon = SvgImageProvider.OurBusinessBulb,
                                    Labels = new[]
                                    {
                                        new BusinessGridTextItem { Text = "1870", IsRed = true, IsHighlighted = true },
                                        new BusinessGridTextItem { Text = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalizationInfo_2_1"), IsRed = true, IsBold = true },
                                        new BusinessGridTextItem { Text = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalizationInfo_2_2"), IsBold = true }
                                    }
                                },
                                new BusinessGridElementModel
                                {
                                    Icon = SvgImageProvider.OurBusinessLaptop,
                                    Labels = new[]
                                    {
                                        new BusinessGridTextItem { Text = "1969", IsRed = true, IsHighlighted = true },
                                        new BusinessGridTextItem { Text = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalizationInfo_3_1"), IsRed = true, IsBold = true },
                                        new BusinessGridTextItem { Text = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalizationInfo_3_2"), IsBold = true }
                                    }
                                },
                                new BusinessGridElementModel
                                {
                                    Icon = SvgImageProvider.LorviRioMobile,
                                    Labels = new[]
                                    {
                                        new BusinessGridTextItem { Text = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalizationInfo_4_1"), IsRed = true, IsHighlighted = true },
                                        new BusinessGridTextItem { Text = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalizationInfo_4_2"), IsRed = true, IsBold = true },
                                        new BusinessGridTextItem { Text = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalizationInfo_4_3"), IsBold = true }
                                    }
                                }
                            },
                        }
                    }
                },
                new BusinessSection
                {
                    RowIndex = 1,
                    IgnoreColumnsHeightInRow = true,
                    Items = new List<BusinessItem>
                    {
                        new BusinessParagraphItem { Paragraph = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalization_Paragraph_1") },
                        new BusinessParagraphItem { Paragraph = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalization_Paragraph_2") },
                    },
                },
                new BusinessSection
                {
                    RowIndex = 1,
                    ColumnIndex = 1,
                    Items = new BusinessItem[]
                    {
                        new BusinessEmptyItem(),
                    },
                },
                new BusinessSection
                {
                    ColumnIndex = 1,
                    Items = new List<BusinessItem>
                    {
                        new BusinessParagraphItem { Paragraph = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalization_Paragraph_3") },
                        new BusinessParagraphItem { Paragraph = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalization_Paragraph_4") },
                        new BusinessParagraphItem { Paragraph = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalization_Paragraph_5") },
                        new BusinessParagraphItem { Paragraph = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalization_Paragraph_6") }
                    },
                },
                new BusinessSection
                {
                    ColumnIndex = 2,
                    Items = new List<BusinessItem>
                    {
                        new BusinessParagraphItem { Paragraph = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalization_Parargraph_7") }
                    },
                },
                new BusinessSection
                {
                    IgnoreColumnsHeightInRow = true,
                    RowIndex = 1,
                    ColumnIndex = 2,
                    Items = new List<BusinessItem>
                    {
                        new BusinessEmptyItem { HeightRequest = 20 },
                        new BusinessEllipseWithIconsItem
                        {
                            Title = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalization_Circle_Sentence"),
                            Items = new []
                            {
                                new BusinessEllipseSingleIconWithText
                                {
                                    // The ellipse has its own localized sentence as Title plus
                                    // five entries, each a localized title and an icon. The first
                                    // three entries leave DrawLabelFirst at its default, while
                                    // Store and Analyse set it to false, so keep that flag with an
                                    // entry if the order changes.
                                    Title = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalization_Circle_Act"),
                                    Icon = SvgImageProvider.LorviRioThumb,
                                },
                                new BusinessEllipseSingleIconWithText
                                {
                                    Title = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalization_Circle_Sense"),
                                    Icon = SvgImageProvider.LorviRioIntuitiveSystem,
                                },
                                new BusinessEllipseSingleIconWithText
                                {
                                    Title = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalization_Circle_Communicate"),
                                    Icon = SvgImageProvider.OurBusinessPeople,
                                },
                                new BusinessEllipseSingleIconWithText
                                {
                                    Title = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalization_Circle_Store"),
                                    Icon = SvgImageProvider.OurBusinessLaptop,
                                    DrawLabelFirst = false,
                                },
                                new BusinessEllipseSingleIconWithText
                                {
                                    Title = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalization_Circle_Analyse"),
                                    Icon = SvgImageProvider.LorviRioMagnifyingGlass,
                                    DrawLabelFirst = false,
                                },
                            },
                        }
                    },
                }
            };

            return result;
        }
    }
}
