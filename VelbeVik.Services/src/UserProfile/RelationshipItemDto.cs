/*
 * Holds a key, a display value and an optional integer ID, the same shape as IndustryItemDto.
 */
namespace VelbeVik.Services.UserProfile
{
    public class RelationshipItemDto
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public int? ID { get; set; }
    }
}
