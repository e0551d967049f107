/*
 * Holds a CCText string alongside a Benefit string.
 */
namespace VelbeVik.Services.ContentItem
{
    public class CustomerChallenge
    {
        public string CCText { get; set; }
        public string Benefit { get; set; }
    }
}
