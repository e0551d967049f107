/*
 * Title, text and image id of the stored event's product section.
 */
namespace VelbeVik.Services.AhEvents
{
    public class ProductSectionDto
    {
        public string ProductSectionTitle { get; set; }
        public string ProductSectionText { get; set; }
        public string ProductSectionImageId { get; set; }
    }
}
