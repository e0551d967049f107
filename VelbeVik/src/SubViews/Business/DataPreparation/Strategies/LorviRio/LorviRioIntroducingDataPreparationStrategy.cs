/*
 * Builds the page model for the LorviRio introducing tab as a two-by-two grid with a right-aligned
 * image and a bottom overlay. The default row holds one introductory paragraph per column. In row
 * 1, each column holds a titled list of four icon-with-text items framed by 20-high spacers.
 * Prepare reads no state and returns a new BusinessModel on each call, with every string localized
 * when it runs.
 */
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Image;
using System.Collections.Generic;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies.LorviRio
{
    public class LorviRioIntroducingDataPreparationStrategy : BusinessDataPreparationStrategyBase,
        IBusinessDataPreparationStrategy
    {
        /// <summary>
        /// LorviRioNavElementStrategy references this constant, so the navigation entry and
        /// this page always share the same key.
        /// </summary>
        public const string Key = "lorviRioIntroducing";

        public BusinessModel Prepare()
        {
            var result = new BusinessModel();
            // This title key is the same one the second navigation entry localizes, so the tab
            // label and the heading show the same text.
            result.Title = LanguageExtensions.Localize("LorviRio_Introducing");
            result.Subtitle = LanguageExtensions.Localize("LorviRio_Introducing_Subtitle");
            result.Image = OfflineImageService.GetImagePathByConnectImageId("introducing_lorvirio_tab");
            result.ImageOverlayAlignment = ImageOverlayAlignment.Bottom;
            // The image is aligned right here, left on the electrical distribution page and top on
            // the digitalization page.
            result.ImageAlignment = ImageAlignment.Right;
            result.HideGridsLine = true;

            // Each section's cell is set by ColumnIndex and RowIndex. The first two leave RowIndex
            // at its default and share the row above the two icon lists, which both set RowIndex
            // to 1.
            result.Sections = new[]
            {
                new BusinessSection
                {
                    ColumnIndex = 0,
                    Items = new List<BusinessItem>
                    {
                        new BusinessParagraphItem
                        {
                            // Paragraph keys use the LorviRio_Introduction prefix while the title
                            // and list keys use LorviRio_Introducing. Each key has to match its
                            // resource entry exactly as written.
                            Paragraph = LanguageExtensions.Localize("LorviRio_Introduction_Paragraph_1"),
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
                            // Both row 1 cells follow one pattern: a spacer, a title with a line,
                            // four icon items, and a closing spacer. Their icons are passed
                            // through ImageProxy, whereas grid cards on the other pages use Icon.
                            Paragraph = LanguageExtensions.Localize("LorviRio_Introduction_Paragraph_2"),
                        },
                    },
                },
                new BusinessSection
                {
                    RowIndex = 1,
                    ColumnIndex = 0,
                    Items = new List<BusinessItem>
                    {
                        new BusinessEmptyItem{HeightRequest = 20},
                        new BusinessTitleWithLineItem{Title = LanguageExtensions.Localize("LorviRio_Introducing_Section_1_Title")},
                        new BusinessIconWithTextItem{Title = LanguageExtensions.Localize("LorviRio_Introducing_Section_1_Item_1"), ImageProxy = SvgImageProvider.OurBusinessFactory},
                        new BusinessIconWithTextItem{Title = LanguageExtensions.Localize("LorviRio_Introducing_Section_1_Item_2"), ImageProxy = SvgImageProvider.LorviRioAward},
                        new BusinessIconWithTextItem{Title = LanguageExtensions.Localize("LorviRio_Introducing_Section_1_Item_3"), ImageProxy = SvgImageProvider.OurBusinessGlobe},
                        new BusinessIconWithTextItem{Title = LanguageExtensions.Localize("LorviRio_Introducing_Section_1_Item_4"), ImageProxy = SvgImageProvider.LorviRioRobot},
                        new BusinessEmptyItem{HeightRequest = 20},
                    },
                },
                new BusinessSection
                {
                    RowIndex = 1,
                    ColumnIndex = 1,
                    Items = new List<BusinessItem>
                    {
                        new BusinessEmptyItem{HeightRequest = 20},
                        new BusinessTitleWithLineItem{Title = LanguageExtensions.Localize("LorviRio_Introducing_Section_2_Title")},
                        new BusinessIconWithTextItem{Title = LanguageExtensions.Localize("LorviRio_Introducing_Section_2_Item_1"), ImageProxy = SvgImageProvider.LorviRioLowVoltageProducts},
                        new BusinessIconWithTextItem{Title = LanguageExtensions.Localize("LorviRio_Introducing_Section_2_Item_2"), ImageProxy = SvgImageProvider.OurBusinessSwitchgear},
                        new BusinessIconWithTextItem{Title = LanguageExtensions.Localize("LorviRio_Introducing_Section_2_Item_3"), ImageProxy = SvgImageProvider.OurBusinessLaptop},
                        new BusinessIconWithTextItem{Title = LanguageExtensions.Localize("LorviRio_Introducing_Section_2_Item_4"), ImageProxy = SvgImageProvider.OurBusinessSecurity},
                        new BusinessEmptyItem{HeightRequest = 20},
                    },
                },
            };

            return result;
        }
    }
}
