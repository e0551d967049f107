namespace VelbeVik.Services.Pis
{
    using SubProductAttribute = DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct.AttributeValue;
    using SubProductAttributeGroup = DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct.AttributeGroup;
    using SubProductRelated = DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct.LinkInfo;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The sub product.
    /// </summary>
    public class SubProduct
    {
        /// <summary>
        /// Gets or sets the Id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Study model name, kept as received with no logic in this class.
        /// </summary>
        public string StudyModelName { get; set; }

        public string StudyModel { get; set; }

        public string ExtendedName { get; set; }

        /// <summary>
        /// Gets or sets the product name.
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// Gets a display name which is computed as follows:
        /// If both <see cref="ExtendedName"/> and <see cref="ProductName"/> are present, "ExtendedName - ProductName".
        /// If only <see cref="ExtendedName"/> is present, <see cref="ExtendedName"/>.
        /// If only <see cref="ProductName"/> is present <see cref="ProductName"/>.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Null, empty and whitespace-only parts are dropped, so the separator only appears
                // when both names are present. Example: "X" and "Y" give "X - Y", only "Y" gives
                // "Y", and neither gives an empty string.
                var parts = new[] { this.ExtendedName, this.ProductName }.Where(p => !String.IsNullOrWhiteSpace(p));
                return String.Join(" - ", parts);
            }
        }

        public bool HasImage { get; set; }

        /// <summary>
        /// Id of the image stored on the device for this sub product; null until it is stored.
        /// </summary>
        public string LocalImageId { get; set; }

        public bool HasLocalImage => !String.IsNullOrEmpty(this.LocalImageId);

        /// <summary>
        /// Documents attached to this sub product. The view model does not read this list.
        /// </summary>
        public IEnumerable<SubProductDownload> Downloads { get; set; }

        /// <summary>
        /// General info attributes are grouped as follows.
        /// In global site, general info group is prepopulated with triplets Code - Description - Value.
        /// In voltimun site, general info group is prepopulated with triplets Description - Value - Unit. Here we map Description to Code and to Description, and Value and unit to Values.
        /// </summary>
        public IEnumerable<SubProductAttribute> GeneralInfoAttributes { get; set; }

        /// <summary>
        /// Attribute groups not included in the general info group.
        /// </summary>
        public IList<SubProductAttributeGroup> AttributeGroups { get; set; }

        /// <summary>
        /// Related sub products as received. Not used when building the detail view.
        /// </summary>
        public IList<SubProductRelated> RelatedSubproducts { get; set; }

        /// <summary>
        /// Flattens all attribute groups and then the general info attributes into one new list on
        /// each read. AttributeGroups must not be null here, while a null GeneralInfoAttributes
        /// counts as empty.
        /// </summary>
        public IList<SubProductAttribute> Attributes => this.AttributeGroups.SelectMany(g => g.Attributes)
            .Concat(this.GeneralInfoAttributes ?? Enumerable.Empty<SubProductAttribute>())
            .ToList();
    }

    /// <summary>
    /// A document attached to a sub product.
    /// </summary>
    public class SubProductDownload
    {
        public string Title { get; set; }

        public string Url { get; set; }
    }

    public static class SubProductExtensions
    {
        /// <summary>
        /// The public web page of the sub product, as UrlGenerator.GetSubProductShareLink builds it.
        /// </summary>
        public static string GetSubProductShareUrl(this SubProduct subProduct)
        {
            return DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Utilities.Url.IUrlGenerator>().GetSubProductShareLink(subProduct?.Id);
        }
    }
}
