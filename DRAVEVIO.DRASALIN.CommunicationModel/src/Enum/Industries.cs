/*
 * Industry codes with explicit values 0 to 26, where Industry-prefixed names and IA-prefixed names
 * share one range and IndustryInfra takes 26 after the IA block. A new member needs the next
 * unused number so existing integer values stay unchanged.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    public enum Industries
    {
        IndustryOilGas = 0,
        IndustryWind = 1,
        IndustrySolar = 2,
        IndustryRail = 3,
        IndustryMarine = 4,
        IndustryFoodBeverage = 5,
        IndustryEVCharging = 6,
        IndustryDataCenters = 7,
        IndustryBuildings = 8,
        IndustryMining = 9,
        IndustryCement = 10,
        IndustryPharma = 11,
        IndustryPowerGeneration = 12,
        IndustryPulpAndPaper = 13,
        IndustryWater = 14,
        IAWater = 15,
        IAPulpAndPaper = 16,
        IAPowerGeneration = 17,
        IAPharmaceuticals = 18,
        IAOilAndGas = 19,
        IAMining = 20,
        IAMarine = 21,
        IAFoodAndBeverage = 22,
        IADataCenters = 23,
        IAChemical = 24,
        IACement = 25,
        IndustryInfra = 26,
    }
}
