/*
 * Three options for writing the ü vowel in Pinyin output: u with a colon, the Unicode character,
 * or v.
 */
namespace VelbeVik.Services.Label.Pinyin
{
    public enum HanyuPinyinVCharType
    {
        WITH_U_AND_COLON,
        WITH_U_UNICODE,
        WITH_V
    }
}
