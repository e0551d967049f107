/*
 * Defines the stored case study row for the CaseStudy table, a transfer object with the same
 * fields, and the filter values that CaseStudyRepository uses to narrow a query.
 */
using SQLite;

namespace VelbeVik.Services.CaseStudies
{
    [Table("CaseStudy")]
    public class CaseStudy
    {
        public string Title { get; set; }
        
        public string UrlLink { get; set; }
        
        public string Year { get; set; }
        
        public bool IsDigitalSolution { get; set; }

        public string Country { get; set; }
        
        public string Industry { get; set; }
        
        public string DravevioDocumentId { get; set; }
        
        public string DravevioDocumentPartId { get; set; }
    }

    public class CaseStudyDto
    {
        public string Title { get; set; }
        
        public string UrlLink { get; set; }
        
        public string Year { get; set; }
        
        /// <summary>
        /// A string here, while the stored row holds a bool.
        /// </summary>
        public string IsDigitalSolution { get; set; }

        public string Country { get; set; }
        
        public string Industry { get; set; }
        
        public string DravevioDocumentId { get; set; }
        
        public string DravevioDocumentPartId { get; set; }
    }
    
    public class CaseStudyFilterDto
    {
        /// <summary>
        /// An empty or null field adds no condition to the query.
        /// </summary>
        public string Industry { get; set; }
        /// <summary>
        /// CaseStudyRepository acts only on "Yes" and "No"; any other value adds no condition.
        /// </summary>
        public string IsDigitalSolutions { get; set; }
        public string Country { get; set; }
        public string Year { get; set; }
    }
}
