/*
 * Central table of string names for navigation sections, record types, elements and attributes,
 * plus one helper that turns a business-stream keyword into a BusinessStream number. Every member
 * except the helper is a const, so its literal is compiled into each caller, including callers in
 * other assemblies, which need a rebuild after a value changes. Names are matched as exact,
 * case-sensitive strings, so the mix of lower-case values (navigation, keywords, hideeconfigure)
 * and Pascal-case values must be kept as it is.
 */
using System.Collections.Generic;

namespace DRAVEVIO.DRASALIN.Common.Constants
{
    public static class XmlConstants
    {
        //The ids of root sections in DPV navigation. 
        public const string MyProductsRootSectionId = "myProducts";
        public const string MyBusinessRootSectionId = "myBusiness";
        public const string MySolutionsRootSectionId = "mySolutions";
        public const string ServiceOfferingsRootSectionId = "serviceOfferings";
        public const string InstallBaseRootSectionId = "installBase";
        /// <summary>
        /// The old root keeps "myIndustry" and the new one below is "myIndustry2", so a StartsWith
        /// test on the old id also matches the new one; compare whole ids.
        /// </summary>
        public const string OldMyIndustryRootSectionId = "myIndustry";

        //The ids of the new my industry:
        public const string NewMyIndustryRootSectionId = "myIndustry2";

        //The ids of China sections and bird view sections
        public const string ChinaNavigationRootSectionId = "chinaNavigation";
        public const string BirdsEyeNavigationRootSectionId = "birdsEyeNavigation";

        //Common values for attribute "Type" of sections in DPV navigation controller.
        public const string ProductFamilyType = "ProductFamily";
        public const string ProductLineType = "ProductLine";
        public const string ProductListType = "ProductList";
        public const string ProductType = "Product";
        /// <summary>
        /// These three lack the Type suffix of the names above, yet they belong to the same set of
        /// Type values.
        /// </summary>
        public const string Application = "Application";
        public const string InstalledBase = "InstalledBase";
        public const string ServiceOffering = "ServiceOffering";
        /// <summary>
        /// Record-type values drop the My prefix: MyBusinessRecordType is "Business" and
        /// MySolutionRecordType is "Solution".
        /// </summary>
        public const string MyBusinessRecordType = "Business";
        public const string MySolutionRecordType = "Solution";
        public const string OldIndustry = "OldIndustry";
        public const string ObsoleteApplication = "ObsoleteApplication";
        public const string NewTreeElement = "NewTreeElement";
        public const string ExporterMetaData = "ExporterMetaData";

        // attributes for records
        public const string Id = "Id";
        public const string Items = "Items";
        public const string Item = "Item";
        public const string Type = "Type";

        //common elements
        public const string Navigation = "navigation"; //sectionjson
        public const string Section = "section"; //navigation.json
        public const string Subsections = "subsections"; //navigation.json
        public const string CidRef = "CidRef";
        public const string Ref = "Ref";
        public const string Cid = "Cid";

        public const string Name = "Name";
        public const string Language = "Language";
        public const string Description = "Description";
        public const string Introduction = "Introduction";
        public const string Subtitle = "Subtitle";
        public const string ImageId = "ImageId";
        public const string Countries = "Countries";
        public const string Country = "Country";

        //document records
        public const string Documents = "Documents";
        /// <summary>
        /// The value ends in upper-case ID although the name ends in Id, and DocumentPartId does
        /// the same; code matches on the value, not the name.
        /// </summary>
        public const string DocumentId = "DocumentID";
        public const string Document = "Document";
        public const string DocumentPartId = "DocumentPartID";

        //weblink records
        public const string Weblinks = "Weblinks";
        /// <summary>
        /// Weblinks has a lower-case l, while WebLink and the names after it use an upper-case L.
        /// </summary>
        public const string WebLink = "WebLink";
        public const string ExtraWebLink = "ExtraWebLink";
        public const string ExtraLink = "ExtraLink";
        public const string WebLinkCountries = "WebLinkCountries";

        //additional information for records
        public const string SortOrder = "SortOrder";
        public const string ShouldDisplayProducts = "ShouldDisplayProducts";
        public const string ContentItemTypeOverride = "ContentItemTypeOverride";
        public const string New = "New";

        // List for Benefits
        public const string Benefits = "Benefits";
        public const string Benefit = "Benefit";

        //	List for Features
        public const string Features = "Features";
        public const string Feature = "Feature";

        //	List for CustomerChallenges
        public const string CustomerChallenges = "CustomerChallenges";
        public const string CustomerChallenge = "CustomerChallenge";

        // Element within CustomerChallenge element
        public const string CustomerChallengeText = "CCText";

        public const string ServiceSolutions = "ServiceSolutions";
        public const string ServiceSolution = "ServiceSolution";

        public const string LifeCycleManagementFamily = "LifeCycleManagementFamily";
        public const string AllLanguages = "AllLanguages";
        public const string AllCountries = "AllCountries";

        //China and Birdview Navigation
        public const string BirdsEyeNavLevel = "BirdsEyeNavLevel";
        public const string IconImageId = "IconImageId";
        public const string Link1 = "Link1";
        public const string Link2 = "Link2";

        //Keywords
        public const string Keywords = "keywords";
        public const string Keyword = "keyword";

        //Elements filter
        public const string BusinessStreamEL = "BusinessEL";
        public const string BusinessStreamIA = "BusinessIA";

        public const string HideEConfigure = "hideeconfigure";

        /*------------------------------------------------
         * Translator xml
         */

        public const string ConnectedProductCid = "ConnectedProductCid";

        /// <summary>
        /// Switches on the exact keyword: "BusinessEL" gives 0 (ElectrificationProducts) and
        /// "BusinessIA" gives 1 (IndustryAutomation). Any other text, including a different casing
        /// or null, falls to default and gives null. Utilities, NotSet, Undefined and
        /// Electrification also equal 0, so a caller must test for null, not for 0, to detect an
        /// unknown keyword.
        /// </summary>
        public static int? GetBusinessStreamByKeyword(string keyword)
        {
            switch (keyword)
            {
                case BusinessStreamEL:
                    return (int)Enums.BusinessStream.ElectrificationProducts;
                case BusinessStreamIA:
                    return (int)Enums.BusinessStream.IndustryAutomation;
                default:
                    return null;
            }
        }

        public const string Internal = "Internal";
    }
}
