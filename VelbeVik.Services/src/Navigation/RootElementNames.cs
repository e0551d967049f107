/*
 * Central list of content keys plus extension methods that convert between root keys,
 * NavigationTypeKey and localized titles. The conversions are not symmetric: ToNavigationTypeKey
 * throws on unknown strings while ToStringKey returns null, and Business maps from ourBusiness but
 * back to ourBusinessRoot, so a round trip through the enum can change the key. GetLocalizedTitle
 * covers a different set of keys than either conversion.
 */
using System;
using VelbeVik.Services.Language;

namespace VelbeVik.Services.Navigation
{
	public static class RootElementNames
	{
		/// <summary>
		/// Compared with ContentKey in NavigationElementService to recognize the top of a My
		/// Products parent chain.
		/// </summary>
		public const string MyProductsKey = "myProducts";
		public const string MyIndustryKey = "myIndustry2";
		public const string MyBusinessKey = "myBusiness";
		public const string OurBusinessKey = "ourBusiness";
		public const string ToolsKey = "tools";
		public const string InstallBase = "installBase";
		public const string ServiceOfferings = "serviceOfferings";
		public const string MyServicesRoot = "myServicesRoot";
		public const string OurBusinessRoot = "ourBusinessRoot";
		public const string LifecycleManagement = "lifeCycle";
		public const string OurBusinessHome = "ourBusinessHome";
		public const string OurBusinessIntroduction = "ourBusinessIntroduction";
		public const string OurBusinessGotthard = "ourBusinessGotthard";
		public const string OurBusinessMns = "ourBusinessMns";
		public const string OurBusinessSustainable = "ourBusinessSustainable";
		public const string OurBusinessTelnevex = "ourBusinessTelnevex";
		public const string OurBusinessMiniature = "ourBusinessMiniature";
		public const string OurBusinessValsalin = "ourBusinessValsalin";
		public const string OurBusinessElectrifyAmerica = "ourBusinessElectrifyAmerica";
		public const string OurBusinessConsorzio = "ourBusinessConsorzio";
		public const string LorviRioImpactOfDigitalization = "lorviRioImpactOfDigitalization";
		public const string LorviRioIntroducing = "lorviRioIntroducing";
		public const string LorviRioElectricalDistribution = "lorviRioElectricalDistribution";
		public const string LorviRioRealWorldApps = "lorviRioRealWorldApps";
		public const string LorviRioProductsAndSolutions = "lorviRioProductsAndSolutions";
		public const string AhOverview = "ahOverview";
		public const string AhOverviewContent = "ahOverviewContent";
		public const string AhHighlights = "ahHighlights";
		public const string AhProducts = "ahProducts";
		public const string MyBusinessBundlingAndPackaging = "boundingAndPackaging";
		public const string MyBusinessLorviRio = "lorviRio";
		/// <summary>
		/// Same value as OurBusinessKey, so a string switch can't list both as cases.
		/// </summary>
		public const string MyBusinessOurBusiness = "ourBusiness";

		/// <summary>
		/// Values in this group and the following ones mix opaque codes and readable names; none of
		/// them is handled by the conversion methods below.
		/// </summary>
		public const string IAIndustryWater = "9AAC135257";
		public const string IAIndustryPulpAndPaper = "IAPulpAndPaper";
		public const string IAIndustryPowerGeneration = "9AAC910038";
		public const string IAIndustryPharmaceuticals = "9AAC800262";
		public const string IAIndustryOilAndGas = "9AAC123932";
		public const string IAIndustryMining = "IAMining";
		public const string IAIndustryMarine = "IAMarine";
		public const string IAIndustryFoodAndBeverage = "IAFoodAndBeverage";
		public const string IAIndustryDataCenters = "IADataCenters";
		public const string IAIndustryChemical = "9AAC124956";
		public const string IAIndustryCement = "IACement";
		public const string IAEnergyServices = "9AAC133449";

		public const string BevITINDCategory = "ITIND";
		public const string BevITMCHCategory = "ITMCH";
		public const string BevITBLDCategory = "ITBLD";
		public const string BevITMOBCategory = "ITMOB";

		public const string CaseStudy = "CaseStudy";
		public const string Webinar = "Webinar";
		public const string CaseStudyChina = "CaseStudyChina";

		/// <summary>
		/// Extension on string; only the six root keys below are accepted, so "tools" gives Tools.
		/// </summary>
		public static NavigationTypeKey ToNavigationTypeKey(this string key)
		{
			switch (key)
			{
				case MyProductsKey: return NavigationTypeKey.MyProducts;
				case MyIndustryKey: return NavigationTypeKey.MyIndustry;
				case MyBusinessKey: return NavigationTypeKey.MyBusiness;
				case ToolsKey: return NavigationTypeKey.Tools;
				case MyServicesRoot: return NavigationTypeKey.MyServices;
				case OurBusinessKey: return NavigationTypeKey.Business;
				// Unknown keys, including null, throw here, unlike ToStringKey.
				default: throw new ArgumentException("Invalid key", nameof(key));
			}
		}

		public static string ToStringKey(this NavigationTypeKey key)
		{
			switch (key)
			{
				case NavigationTypeKey.MyProducts: return MyProductsKey;
				case NavigationTypeKey.MyIndustry: return MyIndustryKey;
				case NavigationTypeKey.MyBusiness: return MyBusinessKey;
				case NavigationTypeKey.Tools: return ToolsKey;
				case NavigationTypeKey.MyServices: return MyServicesRoot;
				// Maps to ourBusinessRoot, not to the OurBusinessKey that ToNavigationTypeKey
				// reads.
				case NavigationTypeKey.Business: return OurBusinessRoot;
				// A null result makes NavigationElementService.Get return null.
				default: return null;
			}
		}

		/// <summary>
		/// Used for mail headers; covers eight keys, including three that have no
		/// NavigationTypeKey, and leaves out both OurBusiness keys.
		/// </summary>
		public static string GetLocalizedTitle(this string key)
		{
			switch (key)
			{
				case MyProductsKey: return "MyProduct_Title".Localize();
				case MyIndustryKey: return "MyIndustry_Title".Localize();
				case MyBusinessKey:	return "MyBusiness_Title".Localize();
				case ToolsKey:		return "Tools_Title".Localize();
				case MyServicesRoot: return "MyServicesRoot_Title".Localize();
				case ServiceOfferings: return "ServiceOffering_Title".Localize();
				case InstallBase: return "InstallBase_Title".Localize();
				case LifecycleManagement: return "Lifecycle_Title".Localize();
				// Any other key, including null, gives an empty title, so callers write an empty
				// line rather than failing.
				default:			return string.Empty;
			}
		}
	}
}
