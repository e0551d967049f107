using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelbeVik.Services.Language
{
    /// <summary>
    /// Language Mapping config keys
    /// </summary>
    public class LanguageMappingKeys
    {
        /// <summary>
        /// The e configuration key
        /// </summary>
        public const string EConfigKey = "EConfigIntegration"; 
        /// <summary>
        /// The configurator pages
        /// </summary>
        public const string ConfiguratorPagesKey = "ConfiguratorPages";
    }
    /// <summary>
    /// Languge code class
    /// </summary>
    [XmlRoot(ElementName = "Langage")]
    public class Langage
    {
        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        [XmlAttribute(AttributeName = "Code")]
        public string Code { get; set; }

        /// <summary>
        /// Gets writing system direction for the langage.
        /// </summary>
        [XmlAttribute(AttributeName = "Direction")]
        public string Direction { get; set; }

        /// <summary>
        /// Gets or sets language code prefix to use for share link on documents page.
        /// </summary>
        [XmlAttribute(AttributeName = "PisShareLinkLangCode")]
        public string PisShareLinkLangCode { get; set; }

        /// <summary>
        /// Gets or sets the flag to determine whether partners 
        /// tab should be visible in the UI.
        /// </summary>
        [XmlAttribute(AttributeName = "HidePartners")]
        public bool HidePartners { get; set; }

        /// <summary>
        /// Gets or sets the flag to determine whether documents in the product tree
        /// should be visible in the UI.
        /// </summary>
        [XmlAttribute(AttributeName = "HideDocumentsForTopProductTree")]
        public bool HideDocumentsForTopProductTree { get; set; }

        /// <summary>
        /// Gets or sets the flag to determine whether offering tab should be visible
        /// </summary>
        [XmlAttribute(AttributeName = "HideOfferingTab")]
        public bool HideOfferingTab { get; set; }

        /// <summary>
        /// Gets or sets the flag to determine whether share button visible
        /// </summary>
        [XmlAttribute(AttributeName = "HideShareButtonOnInternalDocuments")]
        public bool HideShareButtonOnInternalDocuments { get; set; }

        /// <summary>
        /// Gets or sets the store url.
        /// </summary>
        [XmlAttribute(AttributeName = "StoreUrl")]
        public string StoreUrl { get; set; }

        /// <summary>
        /// Gets or sets the flag to determine whether pardot shortcut visible
        /// </summary>
        [XmlAttribute(AttributeName = "HidePardotShortCutButton")]
        public bool HidePardotShortCutButton { get; set; }

        /// <summary>
        /// Gets or sets the flag to determine whether service shortcut visible
        /// </summary>
        [XmlAttribute(AttributeName = "HideServiceShortcut")]
        public bool HideServiceShortcut { get; set; }

        /// <summary>
        /// Gets or sets the flag to determine whether price value visible
        /// </summary>
        [XmlAttribute(AttributeName = "HidePrice")]
        public bool HidePrice { get; set; }

        /// <summary>
        /// Gets or sets the flag to determine whether event tab visible
        /// </summary>
        [XmlAttribute(AttributeName = "HideEventSection")]
        public bool HideEventSection { get; set; }
    }

    /// <summary>
    /// Mapping model for country and language codes
    /// </summary>
    [XmlRoot(ElementName = "country")]
    public class Country
    {
        /// <summary>
        /// Gets or sets the languages.
        /// </summary>
        [XmlElement(ElementName = "Langage")]
        public List<Langage> Languages { get; set; }

        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        [XmlAttribute(AttributeName = "Code")]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether e-config integration is enabled.
        /// </summary>
        [XmlAttribute(AttributeName = "EConfigIntegration")]
        public bool EConfigIntegration { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether configurator pages are enabled.
        /// </summary>
        [XmlAttribute(AttributeName = "ConfiguratorPages")]
        public bool ConfiguratorPages { get; set; }
    }

    /// <summary>
    /// Language Mapping model
    /// </summary>
    [XmlRoot(ElementName = "mapping")]
    public class LanguageMappingModel
    {
        /// <summary>
        /// Gets or sets the countries.
        /// </summary>
        [XmlElement(ElementName = "country")]
        public List<Country> Countries { get; set; }
    }
}
