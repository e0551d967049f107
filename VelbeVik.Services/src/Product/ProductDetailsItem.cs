/*
 * XML-serializable shapes for product detail data. ProductDetailsItem holds a description, a sort
 * order, four string lists written as a wrapper element with repeated child elements, a display
 * flag and an optional nested ExtraWebLink element.
 */
namespace VelbeVik.Services.Product
{
    using System.Xml.Serialization;

    public class ExtraWebLink
    {
        [XmlElement(ElementName = "WebLinkCountries")]
        public string WebLinkCountries { get; set; }

        [XmlElement(ElementName = "ExtraLink")]
        public string ExtraLink { get; set; }
    }

    public class ProductDetailsItem
    {
        public string Description { get; set; }

        public int SortOrder { get; set; }

        [XmlArray("Documents")]
        [XmlArrayItem("DocumentID")]
        public string[] Documents { get; set; }

        [XmlArray("Weblinks")]
        [XmlArrayItem("Weblink")]
        public string[] Weblinks { get; set; }

        [XmlArray("Features")]
        [XmlArrayItem("Feature")]
        public string[] Features { get; set; }

        /// <summary>
        /// Both the wrapper and each entry are named "Benefits", so the XML nests Benefits elements
        /// inside a Benefits element.
        /// </summary>
        [XmlArray("Benefits")]
        [XmlArrayItem("Benefits")]
        public string[] Benefits { get; set; }

        /// <summary>
        /// A bool, not an array, so it is written as a single element rather than an element
        /// list.
        /// </summary>
        [XmlElement("ShouldDisplayProducts")]
        public bool ShouldDisplayProducts { get; set; }

        /// <summary>
        /// When this is null, no ExtraWebLink element is written.
        /// </summary>
        [XmlElement(ElementName = "ExtraWebLink")]
        public ExtraWebLink ExtraLink { get; set; }
    }
}
