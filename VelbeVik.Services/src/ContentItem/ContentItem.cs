/*
 * Stores one content node in the Contents table and turns its Content string into typed details
 * when they are read. Content is expected to hold an XML item element. GetXElement parses it, and
 * the ApplicationDetails and ProductDetails getters pick fields according to Type and cache the
 * result in private fields. Description, SortOrder, Benefits and Features all read through those
 * getters, so they depend on both Type and Content. Cached details are kept even if Content or
 * Type changes later, and TryUpdateContentType can change Type from the XML itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.Services.Base;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Product;
using Newtonsoft.Json;
using SQLite;

namespace VelbeVik.Services.ContentItem
{
    [Table("Contents")]
    public class ContentItem : IModel<string>
    {
        /// <summary>
        /// Used when no sort order can be parsed, so such items come after all others in ascending
        /// order.
        /// </summary>
        public const int DefaultSortOrder = int.MaxValue;

        /// <summary>
        /// Caches filled on the first successful read of the matching details getter, then returned
        /// as they are.
        /// </summary>
        private ApplicationDetailsItem _applicationDetails;
        private ProductDetailsItem _productDetails;

        [PrimaryKey, Indexed]
        public string Key { get; set; }

        [Indexed]
        public ContentType Type { get; set; }

        public ContentItem()
        {
        }

        public string ConnectImageId { get; set; }

        /// <summary>
        /// Falls back to raw Content when neither details object gives a description, for example
        /// for types outside both groups, empty Content or plain-text Content.
        /// </summary>
        [Ignore] public string Description => ApplicationDetails?.Description ?? ProductDetails?.Description ?? Content;

        /// <summary>
        /// Tries application details first, then product details, then the default. For example, a
        /// Product with blank Content has null ProductDetails and gets Int32.MaxValue.
        /// </summary>
        [Ignore] public int SortOrder => ApplicationDetails != null ? ApplicationDetails.SortOrder : ProductDetails != null ? ProductDetails.SortOrder : DefaultSortOrder;

        public string Logo { get; set; }

        public string Title { get; set; }

        public string TitlePinyin { get; set; }

        public string Headline { get; set; }

        public string ImageUrl { get; set; }

        public string Link1 { get; set; }

        public string Link2 { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// Marked Ignore, so SQLite neither stores nor reads this column.
        /// </summary>
        [Ignore] public string Id { get; set; }

        [Ignore]
        public IEnumerable<string> Benefits
        {
            get
            {
                // Only the product types have benefits. Every other type, and a product with no
                // Benefits element, gets an empty sequence.
                var data = IsProductType ? ProductDetails?.Benefits : null;
                return data ?? Enumerable.Empty<string>();
            }
        }

        [Ignore]
        public IEnumerable<string> Features
        {
            get
            {
                // Product types read ProductDetails and application or new-tree types read
                // ApplicationDetails. All other types get an empty sequence, as does a missing
                // Features element.
                var data = IsProductType
                        ? ProductDetails?.Features
                        : IsApplictionOrNewTreeType
                            ? ApplicationDetails?.Features
                            : null;
                return data ?? Enumerable.Empty<string>();
            }
        }

        public bool New { get; set; }

        public string ParentName { get; set; }

        public string IconImageId { get; set; }

        public int? BusinessStream { get; set; }

        public bool HideEConfigure { get; set; }

        public bool IsInternal { get; set; }

        [Ignore]
        [JsonIgnore]
        public ApplicationDetailsItem ApplicationDetails
        {
            get
            {
                // For any type outside the application and new-tree group, the result is null and
                // nothing is cached.
                if (!IsApplictionOrNewTreeType)
                {
                    return null;
                }

                // Blank Content gives null and is not cached, so setting Content later still
                // allows parsing.
                if (string.IsNullOrWhiteSpace(Content))
                {
                    return null;
                }

                if (_applicationDetails != null)
                {
                    return _applicationDetails;
                }

                try
                {
                    // The object and its default sort order are created before parsing. If Content
                    // has no parsable item element, this almost empty object is cached and
                    // returned. Its Description stays null, so the Description property falls back
                    // to raw Content.
                    _applicationDetails = new ApplicationDetailsItem { SortOrder = DefaultSortOrder };

                    var item = GetXElement();
                    if (item != null)
                    {
                        // A missing element gives an empty string here, but ParseArray gives null
                        // for a missing wrapper element.
                        _applicationDetails.Description = (string)item.Element("Description") ?? string.Empty;
                        _applicationDetails.Casestudies = ParseArray(item, "Casestudies", "Casestudy");
                        _applicationDetails.Documents = ParseArray(item, "Documents", "DocumentID");
                        _applicationDetails.Weblinks = ParseArray(item, "Weblinks", "Weblink");
                        _applicationDetails.Features = ParseArray(item, "Features", "Feature");
                        _applicationDetails.ServiceSolutions = ParseArray(item, "ServiceSolutions", "ServiceSolution");
                        _applicationDetails.CustomerChallenges = ParseChallenges(item, "CustomerChallenges", "CustomerChallenge");
                        // ParseNullableInt already applies the default. The ?? only turns int?
                        // into int, so a SortOrder of "abc" becomes Int32.MaxValue.
                        _applicationDetails.SortOrder = ParseNullableInt(item, "SortOrder", DefaultSortOrder) ?? DefaultSortOrder;
                        _applicationDetails.ExtraLink = ParseWebLinks(item, "ExtraWebLink");
                        _applicationDetails.ConnectedProductCid = (string)item.Element("ConnectedProductCid") ?? string.Empty;
                    }

                    return _applicationDetails;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        [Ignore]
        [JsonIgnore]
        public ProductDetailsItem ProductDetails
        {
            get
            {
                if (!IsProductType)
                {
                    return null;
                }

                if (string.IsNullOrWhiteSpace(Content))
                {
                    return null;
                }

                if (_productDetails != null)
                {
                    return _productDetails;
                }

                try
                {
                    // Same pattern as ApplicationDetails: the object is created and cached before
                    // parsing, and any element left unparsed keeps its default.
                    _productDetails = new ProductDetailsItem { SortOrder = DefaultSortOrder };
                    var item = GetXElement();
                    if (item != null)
                    {
                        _productDetails.Description = (string)item.Element("Description") ?? "";
                        _productDetails.Weblinks = ParseArray(item, "Weblinks", "Weblink");
                        _productDetails.Features = ParseArray(item, "Features", "Feature");
                        _productDetails.Benefits = ParseArray(item, "Benefits", "Benefit");
                        _productDetails.SortOrder = ParseNullableInt(item, "SortOrder", DefaultSortOrder) ?? DefaultSortOrder;
                        // True only when the element text parses as a boolean true, such as "true"
                        // or "True". A missing or invalid element gives false.
                        _productDetails.ShouldDisplayProducts = bool.TryParse(item.Element("ShouldDisplayProducts")?.Value, out var showProducts) && showProducts;
                        _productDetails.ExtraLink = ParseWebLinks(item, "ExtraWebLink");
                    }

                    return _productDetails;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        [Ignore]
        [JsonIgnore]
        public string[] KeywordsFromContent
        {
            get
            {
                try
                {
                    var item = GetXElement();
                    return item != null ? ParseArray(item, "keywords", "keyword") ?? new string[0] : new string[0];
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        private bool IsProductType => Type == ContentType.Product || Type == ContentType.ProductLine || Type == ContentType.ProductFamily || Type == ContentType.ProductList;

        /// <summary>
        /// NewTreeElement is in this group, so it uses ApplicationDetails.
        /// </summary>
        private bool IsApplictionOrNewTreeType => Type == ContentType.Application || Type == ContentType.InstalledBase || Type == ContentType.ServiceOffering || Type == ContentType.NewTreeElement;

        /// <summary>
        /// Leaves Type unchanged when Content has no parsable item element, no Type attribute, or a
        /// value the switch does not list.
        /// </summary>
        public void TryUpdateContentType()
        {
            var item = GetXElement();
            if (item == null)
            {
                return;
            }

            // Both the attribute name and the switch cases below are compared case-sensitively.
            var typeAttribute = item.Attributes().FirstOrDefault(x => x.Name == "Type");
            if (typeAttribute == null)
            {
                return;
            }

            var contentType = typeAttribute.Value;
            switch (contentType)
            {
                case "Root":
                    Type = ContentType.Root;
                    break;
                case "ProductFamily":
                    Type = ContentType.ProductFamily;
                    break;
                case "ProductLine":
                    Type = ContentType.ProductLine;
                    break;
                case "ProductList":
                    Type = ContentType.ProductList;
                    break;
                case "Product":
                    Type = ContentType.Product;
                    break;
                case "Application":
                    Type = ContentType.Application;
                    break;
                // Both "InstallBase" and "InstalledBase" map to InstalledBase.
                case "InstallBase":
                    Type = ContentType.InstalledBase;
                    break;
                case "InstalledBase":
                    Type = ContentType.InstalledBase;
                    break;
                case "ServiceOffering":
                    Type = ContentType.ServiceOffering;
                    break;
                // "NewTreeElement" is mapped to ServiceOffering.
                case "NewTreeElement":
                    Type = ContentType.ServiceOffering;
                    break;
                case "Business":
                    Type = ContentType.Business;
                    break;
                case "LifeCycleManagementFamily":
                    Type = ContentType.LifeCycleManagementFamily;
                    break;
            }
        }

        /// <summary>
        /// Returns the root element only when it is named item. Otherwise, and for malformed XML,
        /// it returns null.
        /// </summary>
        private XElement GetXElement()
        {
            // A cheap case-insensitive search for a closing item tag skips parsing plain text,
            // which would otherwise throw and be caught.
            if (Content == null || Content.IndexOf("</item>", StringComparison.CurrentCultureIgnoreCase) < 0)
            {
                return null;
            }

            try
            {
                // An XML declaration is added in front. For example, Content "<item
                // Type=\"Product\"><Description>x</Description></item>" yields that item element.
                var item = XDocument.Parse($"{"<?xml version=\"1.0\"?>"}\n{Content}").Element("item");

                return item != null ? item : null;
            }
            catch (System.Xml.XmlException)
            {
                // there is probably some malformed content/HTML
                return null;
            }
        }

        /// <summary>
        /// Returns null when the wrapper is missing and an empty array when the wrapper has no
        /// matching children. Values are the inner text of each child.
        /// </summary>
        private static string[] ParseArray(XElement item, string collectionName, string elementName)
        {
            if (item.Element(collectionName) != null)
            {
                return item.Element(collectionName).Elements(elementName).Select(xx => xx.Value).ToArray();
            }

            return null;
        }

        private static CustomerChallenge[] ParseChallenges(XElement item, string collectionName, string elementName)
        {
            if (item.Element(collectionName) != null)
            {
                // The explicit string cast gives null for a missing Benefit or CCText child
                // instead of throwing.
                return item.Element(collectionName).Elements(elementName).Select(xx => new CustomerChallenge
                {
                    Benefit = (string)xx.Element("Benefit"),
                    CCText = (string)xx.Element("CCText")
                }).ToArray();
            }

            return null;
        }

        private static int? ParseNullableInt(XElement item, string elementName, int? defaultValue = null)
        {
            // A missing element passes null to TryParse, which fails, so the default is returned.
            return int.TryParse(item.Element(elementName)?.Value, out var convertedInt) ? convertedInt : defaultValue;
        }

        /// <summary>
        /// Returns null when the element is missing. Each missing child leaves its property null.
        /// </summary>
        private static ExtraWebLink ParseWebLinks(XElement item, string elementName)
        {
            var element = item.Element(elementName);

            if (element != null)
            {
                return new ExtraWebLink
                {
                    ExtraLink = element.Element("ExtraLink")?.Value,
                    WebLinkCountries = element.Element("WebLinkCountries")?.Value
                };
            }

            return null;
        }
    }
}
