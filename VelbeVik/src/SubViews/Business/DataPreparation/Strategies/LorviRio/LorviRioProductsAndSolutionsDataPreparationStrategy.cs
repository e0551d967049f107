/*
 * Prepare returns a new BusinessModel on each call, resolving every text key through Localize and
 * every image through OfflineImageService by asset id at that moment. The page is a list of
 * BusinessSection entries placed by RowIndex and ColumnIndex. Row 0 holds a lined title, and row 1
 * holds two columns of titled paragraphs, an image card spanning two columns and an empty section
 * at column 3. Row 2 holds a plain title, and rows 3 to 5 hold groups of image cards with
 * descriptions. The sections in rows 0 to 2 set HideOnMobileDevices, while the sections in rows 3
 * to 5 do not set it.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Services.Language;
using System.Collections.Generic;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies.LorviRio
{
    /// <summary>
    /// Builds the LorviRio products and solutions page. The factory finds this type by the Key
    /// constant below, so the type has to stay in the LorviRio strategies namespace.
    /// </summary>
    public class LorviRioProductsAndSolutionsDataPreparationStrategy : BusinessDataPreparationStrategyBase, IBusinessDataPreparationStrategy
    {
        /// <summary>
        /// GetStrategy in the factory compares this value with the requested key, so renaming it
        /// changes which key yields this page. If another type in the Global, US or LorviRio
        /// strategies namespace gets the same value, the user's country decides between the two.
        /// </summary>
        public const string Key = "lorviRioProductsAndSolutions";

        /// <summary>
        /// Prepare keeps no state of its own, so each call builds the whole model again with fresh
        /// lookups of every key and asset.
        /// </summary>
        public BusinessModel Prepare()
        {
            // The ! after each Localize call only silences the nullable warning and does not check
            // for null at run time, so a null string reaches the model as it is.
            return new BusinessModel
            {
                Title = "LorviRio_ProductsAndSolutions".Localize()!,
                Subtitle = "LorviRio_ProductsAndSolutions_Subtitle".Localize()!,
                Image = OfflineImageService.GetImagePathByConnectImageId("asset-LorviRio1"),
                ImageOverlayAlignment = ImageOverlayAlignment.Entire,
                ImageAlignment = ImageAlignment.Top,
                HideGridsLine = true,
                Sections = new BusinessSection[]
                {
                    new BusinessSection
                    {
                        // Key numbers follow content sections, not grid rows. Section 1 keys fill
                        // rows 0 and 1 in columns 0 and 1, section 2 is the image card at row 1,
                        // column 2, and sections 3, 4 and 5 fill rows 3, 4 and 5.
                        RowIndex = 0,
                        ColumnIndex = 0,
                        HideOnMobileDevices = true,
                        Items = new List<BusinessItem>
                        {
                            new BusinessTitleWithLineItem
                            {
                                // Row 0 carries only the section 1 heading, above the paragraph
                                // columns of row 1.
                                Title="LorviRio_ProductsAndSolutions_Section_1_Title".Localize()!
                            }
                        }
                    },
                    new BusinessSection
                    {
                        RowIndex = 1,
                        ColumnIndex = 0,
                        HideOnMobileDevices = true,
                        Items = new List<BusinessItem>
                        {
                            new BusinessParagraphItem
                            {
                                // Column 0 has two titled paragraphs: item 1 titles the list built
                                // from items 2 to 4, and item 5 titles a list holding only item 6.
                                // CreateDotListing is inherited and receives the strings in the
                                // order listed, and its result becomes the Paragraph.
                                Title = "LorviRio_ProductsAndSolutions_Section_1_Item_1".Localize()!,
                                Paragraph = CreateDotListing(new[]
                                {
                                    "LorviRio_ProductsAndSolutions_Section_1_Item_2".Localize()!,
                                    "LorviRio_ProductsAndSolutions_Section_1_Item_3".Localize()!,
                                    "LorviRio_ProductsAndSolutions_Section_1_Item_4".Localize()!
                                })
                            },
                            new BusinessParagraphItem
                            {
                                Title = "LorviRio_ProductsAndSolutions_Section_1_Item_5".Localize()!,
                                Paragraph = CreateDotListing(new[]
                                {
                                    "LorviRio_ProductsAndSolutions_Section_1_Item_6".Localize()!,
                                })
                            }
                        }
                    },
                    new BusinessSection
                    {
                        RowIndex = 1,
                        ColumnIndex = 1,
                        HideOnMobileDevices = true,
                        Items = new List<BusinessItem>
                        {
                            new BusinessParagraphItem
                            {
                                // Column 1 holds one paragraph in which item 7 titles a list of
                                // the eleven items 8 to 18, continuing the numbering of column 0.
                                Title= "LorviRio_ProductsAndSolutions_Section_1_Item_7".Localize()!,
                                Paragraph= CreateDotListing(new[]
                                {
                                    "LorviRio_ProductsAndSolutions_Section_1_Item_8".Localize()!,
                                    "LorviRio_ProductsAndSolutions_Section_1_Item_9".Localize()!,
                                    "LorviRio_ProductsAndSolutions_Section_1_Item_10".Localize()!,
                                    "LorviRio_ProductsAndSolutions_Section_1_Item_11".Localize()!,
                                    "LorviRio_ProductsAndSolutions_Section_1_Item_12".Localize()!,
                                    "LorviRio_ProductsAndSolutions_Section_1_Item_13".Localize()!,
                                    "LorviRio_ProductsAndSolutions_Section_1_Item_14".Localize()!,
                                    "LorviRio_ProductsAndSolutions_Section_1_Item_15".Localize()!,
                                    "LorviRio_ProductsAndSolutions_Section_1_Item_16".Localize()!,
                                    "LorviRio_ProductsAndSolutions_Section_1_Item_17".Localize()!,
                                    "LorviRio_ProductsAndSolutions_Section_1_Item_18".Localize()!
                                })
                            },
                        }
                    },
                    new BusinessSection
                    {
                        RowIndex = 1,
                        ColumnIndex = 2,
                        ColumnSpan = 2,
                        HideOnMobileDevices = true,
                        Items = new List<BusinessItem>
                        {
                            new BusinessImageWithTitleItem
                            {
                                // The section 2 card starts at column 2 and spans two columns, so
                                // in row 1 it covers columns 2 and 3, where the section with an
                                // empty item list is also placed.
                                Title="LorviRio_ProductsAndSolutions_Section_2_Title".Localize()!,
                                Subtitle = "LorviRio_ProductsAndSolutions_Section_2_Subtitle".Localize()!,
                                ImagePath = OfflineImageService.GetImagePathByConnectImageId("asset-LorviRio4")
                            }
                        }
                    },
                    new BusinessSection
                    {
                        RowIndex = 1,
                        ColumnIndex = 3,
                        HideOnMobileDevices = true,
                        Items = new List<BusinessItem>()
                    },
                    new BusinessSection
                    {
                        RowIndex = 2,
                        HideOnMobileDevices = true,
                        Items = new List<BusinessItem>
                        {
                            new BusinessTitleItem
                            {
                                // Row 2 reuses the page title key as a plain heading above the
                                // card groups, and like rows 0 and 1 it is hidden on mobile.
                                Title="LorviRio_ProductsAndSolutions".Localize()!
                            }
                        }
                    },
                    new BusinessSection
                    {
                        RowIndex = 3,
                        Items = new List<BusinessItem>
                        {
                            new BusinessImageWithDescriptionItem
                            {
                                // Row 3 lists the three section 3 cards in key order, using images
                                // asset-LorviRio6, asset-LorviRio14 and asset-LorviRio15.
                                Title="LorviRio_ProductsAndSolutions_Section_3_Title".Localize()!,
                                Items=new []
                                {
                                    new BusinessImageWithDescriptionSingleItemModel
                                    {
                                        // To change a card's image, edit its asset id here. The
                                        // title and description keys of one card share the same
                                        // item number.
                                        Title = "LorviRio_ProductsAndSolutions_Section_3_Item_1_Title".Localize()!,
                                        Description = "LorviRio_ProductsAndSolutions_Section_3_Item_1_Description".Localize()!,
                                        ImagePath = OfflineImageService.GetImagePathByConnectImageId("asset-LorviRio6")
                                    },
                                    new BusinessImageWithDescriptionSingleItemModel
                                    {
                                        Title = "LorviRio_ProductsAndSolutions_Section_3_Item_2_Title".Localize()!,
                                        Description = "LorviRio_ProductsAndSolutions_Section_3_Item_2_Description".Localize()!,
                                        ImagePath = OfflineImageService.GetImagePathByConnectImageId("asset-LorviRio14")
                                    },
                                    new BusinessImageWithDescriptionSingleItemModel
                                    {
                                        Title = "LorviRio_ProductsAndSolutions_Section_3_Item_3_Title".Localize()!,
                                        Description = "LorviRio_ProductsAndSolutions_Section_3_Item_3_Description_1".Localize()!,
                                        ImagePath = OfflineImageService.GetImagePathByConnectImageId("asset-LorviRio15")
                                    }
                                }
                            },
                        }
                    },
                    new BusinessSection
                    {
                        RowIndex = 4,
                        Items = new List<BusinessItem>
                        {
                            new BusinessImageWithDescriptionItem
                            {
                                // Row 4 holds a group with a single card under the section 4
                                // title.
                                Title="LorviRio_ProductsAndSolutions_Section_4_Title".Localize()!,
                                Items = new []
                                {
                                    new BusinessImageWithDescriptionSingleItemModel
                                    {
                                        // Uses asset-LorviRio2. The asset numbers are not in page
                                        // order, so match each one by its id.
                                        Title = "LorviRio_ProductsAndSolutions_Section_4_Item_1_Title".Localize()!,
                                        Description = "LorviRio_ProductsAndSolutions_Section_4_Item_1_Description".Localize()!,
                                        ImagePath = OfflineImageService.GetImagePathByConnectImageId("asset-LorviRio2")
                                    }
                                }
                            }
                        }
                    },
                    new BusinessSection
                    {
                        RowIndex = 5,
                        Items = new List<BusinessItem>
                        {
                            new BusinessImageWithDescriptionItem
                            {
                                // Section 5 lists cards in the order items 1, 2, 5, 3, 6, 4, 7, 8,
                                // 10, 9, 11, not by key number. asset-LorviRio17 is used for both
                                // item 2 and item 10.
                                Title="LorviRio_ProductsAndSolutions_Section_5_Title".Localize()!,
                                Items=new []
                                {
                                    new BusinessImageWithDescriptionSingleItemModel
                                    {
                                        // Items 3 and 6 build their descriptions from parts
                                        // through the inherited CreateSeparatedText, two parts for
                                        // item 3 and four for item 6, given in key order. The
                                        // other nine cards each pass a single localized string.
                                        Title = "LorviRio_ProductsAndSolutions_Section_5_Item_1_Title".Localize()!,
                                        Description = "LorviRio_ProductsAndSolutions_Section_5_Item_1_Description".Localize()!,
                                        ImagePath = OfflineImageService.GetImagePathByConnectImageId("asset-LorviRio8")
                                    },
                                    new BusinessImageWithDescriptionSingleItemModel
                                    {
                                        Title = "LorviRio_ProductsAndSolutions_Section_5_Item_2_Title".Localize()!,
                                        Description = "LorviRio_ProductsAndSolutions_Section_5_Item_2_Description".Localize()!,
                                        ImagePath = OfflineImageService.GetImagePathByConnectImageId("asset-LorviRio17")
                                    },
                                    new BusinessImageWithDescriptionSingleItemModel
                                    {
                                        Title = "LorviRio_ProductsAndSolutions_Section_5_Item_5_Title".Localize()!,
                                        Description = "LorviRio_ProductsAndSolutions_Section_5_Item_5_Description".Localize()!,
                                        ImagePath = OfflineImageService.GetImagePathByConnectImageId("asset-LorviRio21")
                                    },
                                    new BusinessImageWithDescriptionSingleItemModel
                                    {
                                        Title = "LorviRio_ProductsAndSolutions_Section_5_Item_3_Title".Localize()!,
                                        Description = CreateSeparatedText(new[]
                                        {
                                            "LorviRio_ProductsAndSolutions_Section_5_Item_3_Description_1".Localize()!,
                                            "LorviRio_ProductsAndSolutions_Section_5_Item_3_Description_2".Localize()!
                                        }),
                                        ImagePath = OfflineImageService.GetImagePathByConnectImageId("asset-LorviRio12")
                                    },
                                    new BusinessImageWithDescriptionSingleItemModel
                                    {
                                        Title = "LorviRio_ProductsAndSolutions_Section_5_Item_6_Title".Localize()!,
                                        Description = CreateSeparatedText(new[]
                                        {
                                            "LorviRio_ProductsAndSolutions_Section_5_Item_6_Description_1".Localize()!,
                                            "LorviRio_ProductsAndSolutions_Section_5_Item_6_Description_2".Localize()!,
                                            "LorviRio_ProductsAndSolutions_Section_5_Item_6_Description_3".Localize()!,
                                            "LorviRio_ProductsAndSolutions_Section_5_Item_6_Description_4".Localize()!
                                        }),
                                        ImagePath = OfflineImageService.GetImagePathByConnectImageId("asset-LorviRio5")
                                    },
                                    new BusinessImageWithDescriptionSingleItemModel
                                    {
                                        Title = "LorviRio_ProductsAndSolutions_Section_5_Item_4_Title".Localize()!,
                                        Description = "LorviRio_ProductsAndSolutions_Section_5_Item_4_Description".Localize()!,
                                        ImagePath = OfflineImageService.GetImagePathByConnectImageId("asset-LorviRio11")
                                    },
                                    new BusinessImageWithDescriptionSingleItemModel
                                    {
                                        Title = "LorviRio_ProductsAndSolutions_Section_5_Item_7_Title".Localize()!,
                                        Description = "LorviRio_ProductsAndSolutions_Section_5_Item_7_Description".Localize()!,
                                        ImagePath = OfflineImageService.GetImagePathByConnectImageId("asset-LorviRio3")
                                    },
                                    new BusinessImageWithDescriptionSingleItemModel
                                    {
                                        Title = "LorviRio_ProductsAndSolutions_Section_5_Item_8_Title".Localize()!,
                                        Description = "LorviRio_ProductsAndSolutions_Section_5_Item_8_Description".Localize()!,
                                        ImagePath = OfflineImageService.GetImagePathByConnectImageId("asset-LorviRio19")
                                    },
                                    new BusinessImageWithDescriptionSingleItemModel
                                    {
                                        Title = "LorviRio_ProductsAndSolutions_Section_5_Item_10_Title".Localize()!,
                                        Description = "LorviRio_ProductsAndSolutions_Section_5_Item_10_Description".Localize()!,
                                        ImagePath = OfflineImageService.GetImagePathByConnectImageId("asset-LorviRio17")
                                    },
                                    new BusinessImageWithDescriptionSingleItemModel
                                    {
                                        Title = "LorviRio_ProductsAndSolutions_Section_5_Item_9_Title".Localize()!,
                                        Description = "LorviRio_ProductsAndSolutions_Section_5_Item_9_Description".Localize()!,
                                        ImagePath = OfflineImageService.GetImagePathByConnectImageId("asset-LorviRio18")
                                    },
                                    new BusinessImageWithDescriptionSingleItemModel
                                    {
                                        Title = "LorviRio_ProductsAndSolutions_Section_5_Item_11_Title".Localize()!,
                                        Description = "LorviRio_ProductsAndSolutions_Section_5_Item_11_Description".Localize()!,
                                        ImagePath = OfflineImageService.GetImagePathByConnectImageId("asset-LorviRio20")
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
