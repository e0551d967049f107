/*
 * Contract for a service that turns one input string into another string through Translate.
 */
using VelbeVik.Services.Utilities;

namespace VelbeVik.Services.Label
{
    public interface IPinyinTranslatorService
    {
        string Translate(string str);
    }
}
