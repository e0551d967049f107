/*
 * Table name strings for data access code, kept in one place so callers use a constant instead of
 * repeating a literal.
 */
namespace VelbeVik.Services.Utilities.DataAccess
{
    /// <summary>
    /// Every member is const, so its value is copied into each compiled caller; changing a value
    /// here needs those callers rebuilt as well, or they keep the old string.
    /// </summary>
    public static class TableNames
    {
        /// <summary>
        /// Upper-case constant names map to mixed-case values, for example LOCALIZATIONS is
        /// "Localizations"; the value is the table name.
        /// </summary>
        public const string LOCALIZATIONS = "Localizations";
        public const string NAVIGATION = "Navigation";
        public const string DOCUMENTS = "Documents";
        public const string CONTENTS = "Contents";
        public const string FEATURES = "Features";

        /// <summary>
        /// The constant name differs from its value "ContentDocumentsMap", so search for the value
        /// when tracing where this table is used.
        /// </summary>
        public const string ContentDocumentsMapItem = "ContentDocumentsMap";

        //Added for FTS
        public const string CONTENTSFTS = "ContentsFts";
        public const string DOCUMENTSFTS = "DocumentsFts";

        public const string PortfolioContents = "PortfolioContents";
        public const string Portfolios = "Portfolios";
        public const string PdfPage = "PdfPage";
        public const string LocalDocuments = "LocalDocuments";
        public const string Partners = "Partners";
        public const string PartnerProducts = "PartnerProducts";
        public const string Trainings = "Trainings";
        public const string TrainingProductMap = "TrainingProductMap";
        public const string TrainingFts = "TrainingFts";
        public const string ContentItemIndustries = "ContentItemIndustries";
        public const string ContentItemIAServices = "ContentItemIAServices";
        public const string ContentItemRelationships = "ContentItemRelationships";
        public const string ProductComments = "ProductComments";
        public const string CaseStudy = "CaseStudy";
        public const string Webinar = "Webinar";
        public const string PriceItem = "PriceItem";
        public const string DashboardUrlTile = "DashboardUrlTile";
        public const string SvgIcon = "SvgIcon";
    }
}
