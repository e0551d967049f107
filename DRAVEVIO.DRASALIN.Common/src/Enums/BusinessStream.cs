/*
 * Business stream codes used as ints. Utilities, NotSet, Undefined and Electrification are aliases
 * of ElectrificationProducts (0), so these names can't be told apart at runtime.
 */
namespace DRAVEVIO.DRASALIN.Common.Enums
{
    public enum BusinessStream
    {
        ElectrificationProducts=0,
        IndustryAutomation=1,
        All=3,
        Cpd=4,
        Dravevio=5,
        EOF=6,
        WindSolar=7,
        ElectrificationInfra=8,
        Technology=9,
        Utilities=ElectrificationProducts,
        General=11,
        NotSet=ElectrificationProducts,
        Undefined=ElectrificationProducts,
        Electrification=ElectrificationProducts
    }
}
