/*
 * Turns text into uppercase Hanyu Pinyin without tones, using one output format built in the
 * constructor and reused by every call.
 */
using VelbeVik.Services.Label.Pinyin;

namespace VelbeVik.Services.Label
{
    public class PinyinTranslatorService : IPinyinTranslatorService
    {
        private readonly HanyuPinyinOutputFormat _outputFormat;

        public PinyinTranslatorService()
        {
            _outputFormat = new HanyuPinyinOutputFormat()
            {
                CaseType = "UPPERCASE",
                ToneType = HanyuPinyinToneType.WITHOUT_TONE,
                VCharType = HanyuPinyinVCharType.WITH_V
            };
        }

        public string Translate(string str)
        {
            // Null input is treated as empty, and syllables are joined by single spaces.
            return PinyinHelper.ToHanyuPinyinString(str ?? "", _outputFormat, " ");
        }
    }
}
