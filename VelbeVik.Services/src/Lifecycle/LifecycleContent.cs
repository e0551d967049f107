/*
 * Plain data holder pairing a family, product line and product range with a content string.
 */
namespace VelbeVik.Services.Lifecycle
{
    public class LifecycleContent
    {
        public string Family { get; set; }
        public string ProductLine { get; set; }
        public string ProductRange { get; set; }
        public string Content { get; set; }
    }
}
