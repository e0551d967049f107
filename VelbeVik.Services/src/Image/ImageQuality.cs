/*
 * The values are explicit and not ordered by quality: High_Quality is 1 and Low_Quality is 4. Auto
 * is an alias of Auto_Quality (0).
 */
namespace VelbeVik.Services.Image
{
    public enum ImageQuality
    {
        Auto_Quality = 0,
        Low_Quality = 4,
        High_Quality = 1,
        Auto = Auto_Quality
    }
}
