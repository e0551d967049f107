/*
 * Holds only a content key and title, with no pinyin field.
 */
namespace VelbeVik.Services.ContentItem
{
    public class MissingPinyinResult
    {
        public string Key { get; set; }
        public string Title { get; set; }
    }
}
