using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Newtonsoft.Json;
using SQLite;

namespace VelbeVik.Services.Pis
{
    /// <summary>
    /// A stored sub product (one kept for offline use in a portfolio): the product as JSON and the
    /// id of its locally stored image.
    /// </summary>
    [Table("SubProducts")]
    public class SubProductData
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string LocalImageId { get; set; }

        public string DisplayName { get; set; }

        public string Json { get; set; }

        /// <summary>
        /// Path of the stored image; null while none is stored.
        /// </summary>
        [Ignore]
        public string ImageUrl => string.IsNullOrEmpty(LocalImageId) ? null : Resolver.Resolve<ISubProductImageService>().GetImagePath(LocalImageId);

        public void FillWith(SubProduct subProduct)
        {
            Id = subProduct.Id;
            LocalImageId = subProduct.LocalImageId;
            DisplayName = subProduct.DisplayName;
            Json = JsonConvert.SerializeObject(subProduct);
        }

        public SubProduct ToSubProduct()
        {
            var subProduct = JsonConvert.DeserializeObject<SubProduct>(Json ?? "{}");
            subProduct.LocalImageId = LocalImageId;
            return subProduct;
        }
    }
}
