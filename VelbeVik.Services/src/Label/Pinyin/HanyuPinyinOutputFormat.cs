namespace VelbeVik.Services.Label.Pinyin
{
    /// <summary>
    /// How PinyinHelper writes a syllable: CaseType "UPPERCASE" or "LOWERCASE", the tone and the
    /// ü spelling.
    /// </summary>
    public class HanyuPinyinOutputFormat
    {
        public string CaseType { get; set; } = "LOWERCASE";

        public HanyuPinyinToneType ToneType { get; set; } = HanyuPinyinToneType.WITH_TONE_NUMBER;

        public HanyuPinyinVCharType VCharType { get; set; } = HanyuPinyinVCharType.WITH_U_AND_COLON;
    }
}
