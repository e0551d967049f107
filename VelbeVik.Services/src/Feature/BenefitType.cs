/*
 * Two kinds of item: Benefit (0, the default) and Feature (1).
 */
namespace VelbeVik.Services.Feature
{
    public enum BenefitType
    {
        Benefit,
        Feature
    }
}
