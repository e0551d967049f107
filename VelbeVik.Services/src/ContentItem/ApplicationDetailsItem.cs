/*
 * Holds the parsed details of an application-type content item: description, sort order, string
 * lists for case studies, documents, web links, features and service solutions, customer
 * challenges, an extra link and a connected product id. ContentItem fills it from its XML Content
 * on demand.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;
using VelbeVik.Services.Product;

namespace VelbeVik.Services.ContentItem
{
    public class ApplicationDetailsItem
    {
        public string Description { get; set; }
        /// <summary>
        /// Int32.MaxValue when the XML gives no valid number, so such items sort last.
        /// </summary>
        public int SortOrder { get; set; }

        /// <summary>
        /// Each array serializes as a wrapper element with one child per entry, such as Casestudies
        /// holding Casestudy elements.
        /// </summary>
        [XmlArray(ElementName = "Casestudies")]
        [XmlArrayItem("Casestudy")]
        public string[] Casestudies { get; set; }

        [XmlArray(ElementName = "Documents")]
        [XmlArrayItem("DocumentID")]
        public string[] Documents { get; set; }

        [XmlArray(ElementName = "Weblinks")]
        [XmlArrayItem("Weblink")]
        public string[] Weblinks { get; set; }

        [XmlArray(ElementName = "Features")]
        [XmlArrayItem("Feature")]
        public string[] Features { get; set; }

        [XmlArray(ElementName = "ServiceSolutions")]
        [XmlArrayItem("ServiceSolution")]
        public string[] ServiceSolutions { get; set; }

        [XmlArray(ElementName = "CustomerChallenges")]
        [XmlArrayItem("CustomerChallenge")]
        public CustomerChallenge[] CustomerChallenges { get; set; }

        [XmlElement(ElementName = "ExtraWebLink")]
        public ExtraWebLink ExtraLink { get; set; }

        public string ConnectedProductCid { get; set; }
    }
}
