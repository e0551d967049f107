/*
 * Pairs a display name with a URL for link lists.
 */
namespace VelbeVik.Models
{
    public class UrlItemModel
    {
        public string UrlName { get; set; }

        public string Url { get; set; }
    }
}
