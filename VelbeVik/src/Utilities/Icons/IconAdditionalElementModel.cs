/*
 * Carries two flags about an item, offline availability and updated state, for its extra icons.
 */
namespace VelbeVik.Utilities.Icons
{
    public class IconAdditionalElementModel
    {
        public bool IsAvailableOffline { get; set; }
        public bool IsUpdated { get; set; }
    }
}
