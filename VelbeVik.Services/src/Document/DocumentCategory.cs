/*
 * Document categories with explicit values from 0 to 41. Each value is set by hand, so reordering
 * the members keeps every name's number and keeps stored values valid.
 */
namespace VelbeVik.Services.Document
{
    public enum DocumentCategory
    {
        MoreRest = 0,
        Catalogue = 1,
        Brochure = 2,
        ReferenceCaseStudy = 3,
        Videos = 4,
        InternalDocuments = 5,
        DataSheet = 6,
        DeclarationOfConformity = 7,
        TechnicalSpecification = 8,
        TechnicalPublication = 9,
        Guide = 10,
        ReleaseNote = 11,
        ReferenceList = 12,
        ProductGuide = 13,
        Certificate = 14,
        CheckList = 15,
        Instruction = 16,
        Leaflet = 17,
        Manual = 18,
        Presentation = 19,
        Drawing = 20,
        CadOutlineDrawing = 21,
        Software = 22,
        Information = 23,
        List = 24,
        FAQ = 25,
        Report = 26,
        Article = 27,
        Guideline = 28,
        TenderSpecification = 29,
        /// <summary>
        /// None (30) and Unknown (31) are ordinary members, not zero. MoreRest holds 0, so
        /// default(DocumentCategory) and an unset field both read as MoreRest.
        /// </summary>
        None = 30,
        Unknown = 31,
        Application = 32,
        Legal = 33,
        ProductConfigurationTool = 34,
        RuleSet = 35,
        Clips = 36,
        /// <summary>
        /// Catalog (37), Datasheet (38) and Video (40) are separate values, not aliases of
        /// Catalogue (1), DataSheet (6) or Videos (4), so comparisons treat them as different
        /// categories.
        /// </summary>
        Catalog = 37,
        Datasheet = 38,
        Certification = 39,
        Video = 40,
        Other = 41
    }
}
