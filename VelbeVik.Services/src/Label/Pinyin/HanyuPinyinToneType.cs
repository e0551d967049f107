/*
 * Three options for how tones appear in Hanyu Pinyin output: as marks, as numbers, or left out.
 */
namespace VelbeVik.Services.Label.Pinyin
{
    public enum HanyuPinyinToneType
    {
        WITH_TONE_MARK,
        WITH_TONE_NUMBER,
        WITHOUT_TONE
    }
}
