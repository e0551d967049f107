/*
 * Maps content items to SVG icon proxies and holds a large catalogue of preconfigured static
 * `ImageProxy` icons used across the app. `GetImageProxyByKey` first tries the item's
 * `IconImageId`. It returns a cached proxy when one exists; otherwise it asks
 * `IOfflineImagesService` for a local file path, builds a proxy from that file and caches it. When
 * there is no ID or no path, `GetImageProxyByKeyFallback` switches on the item key and returns one
 * of the static fields below, or `DefaultItemIconSource` when nothing matches. The only mutable
 * shared state is the static ID cache, which `ClearContentItemIconsCache` replaces so that later
 * calls load from the service again.
 */
using VelbeVik.Controls.BasicControls;
using Autofac.Core;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using System.Collections.Generic;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Image;
using System;
using VelbeVik.Controls.ControlsBase;

namespace VelbeVik
{
	public static class SvgImageProvider
	{
		/// <summary>
		/// Cache of proxies built from offline files, keyed by `IconImageId` with the default
		/// ordinal, case-sensitive string comparison. Only lookups that found a non-empty path are
		/// stored, so a failed lookup is retried on every call. The field is not readonly because
		/// `ClearContentItemIconsCache` swaps in a new instance instead of emptying this one.
		/// </summary>
		private static Dictionary<string, ImageProxy> _contentItemIconsCache = new Dictionary<string, ImageProxy>();

		/// <summary>
		/// Resolves the icon for a content item in two tiers: a server-provided image ID backed by
		/// an offline file, and then a fixed key-to-icon table. For example, an item with
		/// `IconImageId` "x" that is not cached and whose path lookup returns empty falls through
		/// to the table using `contentItem.Key`. If the key is "RAIL", the result is
		/// `IndustryRail`. A second call with the same item repeats the service lookup, because
		/// nothing was cached.
		/// </summary>
		public static ImageProxy GetImageProxyByKey(ContentItem contentItem)
		{
			// A null item cannot supply an ID or key, so it goes straight to the table with a null
			// key. No case matches null, so the result is `DefaultItemIconSource`.
			if (contentItem == null)
			{
				return GetImageProxyByKeyFallback(null);
			}
			// Both null and "" skip the cache and the service entirely and use the key table at
			// the end of the method.
			if (!string.IsNullOrEmpty(contentItem.IconImageId))
			{
				// A hit returns the same proxy instance handed out earlier for this ID, without
				// resolving the service again.
				if (_contentItemIconsCache.ContainsKey(contentItem.IconImageId))
				{
					return _contentItemIconsCache[contentItem.IconImageId];
				}

				// The service is resolved from the container on every uncached call rather than
				// held in a field. The ID is passed through unchanged; any prefix such as
				// "iconkind-" is only interpreted later, for the icon kind.
				var path = Resolver.Resolve<IOfflineImagesService>().GetImagePathByConnectImageId(contentItem.IconImageId);

				// A missing path falls back to the key table, and the miss is not cached, so later
				// calls ask the service again and can succeed once the file is available.
				if (string.IsNullOrEmpty(path))
				{
					return GetImageProxyByKeyFallback(contentItem.Key);
				}

				// The button kind is derived from the same ID string. An ID without a valid
				// "iconkind-" prefix produces an `OfferingButton` proxy.
				var imageProxy = ImageProxy.FromFile(
						path,
						ParseContentItemIconIconKind(contentItem.IconImageId)
					);

				// The indexer assignment is used rather than `Add`, so writing an ID that is
				// already present overwrites it instead of throwing.
				_contentItemIconsCache[contentItem.IconImageId] = imageProxy;
				return imageProxy;
			}

			// Reached when the ID is null or empty; the key decides the icon.
			return GetImageProxyByKeyFallback(contentItem.Key);
		}

		/// <summary>
		/// Translates a content key into one of the static proxies. It handles readable keys such
		/// as "MARINE" as well as opaque ID-style keys, which are matched literally and never
		/// parsed. The result is never null, because it starts from a non-null default. The
		/// returned objects are shared static instances, so every caller with the same key gets the
		/// same reference.
		/// </summary>
		private static ImageProxy GetImageProxyByKeyFallback(string key)
		{
			// Starting from the default means every key not listed below, including null and "",
			// returns this icon, because the default branch leaves it unchanged.
			ImageProxy imageProxy = DefaultItemIconSource;

			// C# string switches compare ordinally and case-sensitively, so "rail" or "Rail" do
			// not match "RAIL" and end at `DefaultItemIconSource`.
			switch (key)
			{
				case "installBase":
					imageProxy = ServicesSelectInstallBase;
					break;
				case "serviceOfferings":
					imageProxy = ServicesBrowseOffering;
					break;
				// Stacked labels map several keys to one proxy; both "RAIL" and "9AAC184076"
				// return the identical `IndustryRail` object.
				case "RAIL":
				case "9AAC184076":
					imageProxy = IndustryRail;
					break;
				case "BUILDINGS":
				case "9AAC177267A":
				case "9AAC167236":
					imageProxy = IndustryBuildings;
					break;
				case "IADataCenters":
				case "DATA_CENTERS":
				case "9AAC184072":
					imageProxy = IndustryDatacenters;
					break;
				case "9AAC172658B":
				case "9AAC816622A":
					imageProxy = IndustryEV;
					break;
				case "SOLAR":
				case "9AAC184075":
					// The dashboard flag is read each time this case runs and the result is not
					// stored. "SOLAR" gives `IndustryEV` while the flag is true and
					// `IndustrySolar` while it is false, so this case is the only route to
					// `IndustrySolar`.
					imageProxy = AppConstants.IsChinaDashboard ? IndustryEV : IndustrySolar;
					break;
				case "WIND_POWER":
				case "9AAC184077":
					imageProxy = IndustryWindmill;
					break;
				case "IAFoodAndBeverage":
				case "FOOD_AND_BEVERAGE":
				case "9AAC184073":
					imageProxy = IndustryFood;
					break;
				case "IAMarine":
				case "MARINE":
				case "9AAC184078":
					imageProxy = IndustryMarine;
					break;
				case "OIL_GAS":
				case "9AAC188694":
					imageProxy = IndustryOilGas;
					break;
				case "9AAC600000":
					imageProxy = IndustryInfrastructureAir;
					break;
				case "9AAC600015":
					imageProxy = IndustryInfrastructureLand;
					break;
				// The "PN" keys select the `Offering*` proxies, which all use `OfferingButton`.
				// "PN5" and "PN7" share `OfferingBuildingAutomation`, while "PN9" goes to an
				// `Industry*` field instead.
				case "PN5":
				case "PN7":
					imageProxy = OfferingBuildingAutomation;
					break;
				case "PN1":
					imageProxy = OfferingElectricalDistribution;
					break;
				case "PN2":
					imageProxy = OfferingElectricalInstallation;
					break;
				case "PN3":
					imageProxy = OfferingIndustrialAutomation;
					break;
				case "9AAC720001":
					imageProxy = OfferingMediumVoltage;
					break;
				case "PN6":
					imageProxy = OfferingResidentialProducts;
					break;
				case "PN4":
					imageProxy = OfferingSafety;
					break;
				case "PN9":
					imageProxy = IndustrySmartSensor;
					break;
				// The camel-case keys from here down to "ourBusinessConsorzio" select
				// section-specific proxies, and their field names often differ from the key
				// wording. For example, "ourBusiness" yields `OurBusinessGrid` (`BlackButton`) and
				// "lorviRio" yields `LorviRioGrid` (single-argument constructor), unlike the many
				// `OfferingButton` targets elsewhere in this switch.
				case "lifeCycle":
					imageProxy = ServicesLifecycleManagement;
					break;
				case "J2DBNDES":
					imageProxy = BusinessDesignConsultant;
					break;
				case "J2DBNDIS":
					imageProxy = BusinessDistribution;
					break;
				case "J2DBNINST":
					imageProxy = BusinessInstaller;
					break;
				case "J2DBNPAN":
					imageProxy = BusinessPanelBuilder;
					break;
				case "J2DBNOEM":
					imageProxy = BusinessManufacturer;
					break;
				case "J2DBNSYS":
					imageProxy = BusinessSystemIntegrator;
					break;
				case "J2DBNEPC":
					imageProxy = BusinessEngineering;
					break;
				case "J2DBNINN":
					imageProxy = OurBusinessBuildings;
					break;
				case "ourBusiness":
					imageProxy = OurBusinessGrid;
					break;
				case "lorviRio":
					imageProxy = LorviRioGrid;
					break;
				case "EMOBILITY":
					imageProxy = NewsEmobility;
					break;
				case "GRIDS":
					imageProxy = NewsGrids;
					break;
				case "MICROGRIDS":
					imageProxy = NewsMicrogrids;
					break;
				case "OTHER":
					imageProxy = NewsOther;
					break;
				case "LOCAL":
					imageProxy = NewsLocal;
					break;

				// The `*StickyHeader` targets reuse the files of the plain `OurBusiness*` fields
				// with `OfferingButton` kind. "ourBusinessIntroduction" therefore returns
				// ourbusiness_globe.svg as `OfferingButton`, not the `BlackButton`
				// `OurBusinessGlobe` field.
				case "ourBusinessTelnevex":
					imageProxy = OurBusinessFactoryStickyHeader;
					break;
				case "lorviRioIntroducing":
					imageProxy = LorviRioManualMonitoring;
					break;
				case "lorviRioImpactOfDigitalization":
					imageProxy = LorviRioCloud;
					break;
				case "ourBusinessHome":
					imageProxy = OurBusinessHome;
					break;
				case "ourBusinessIntroduction":
					imageProxy = OurBusinessGlobeStickyHeader;
					break;
				case "ourBusinessMns":
					imageProxy = OurBusinessDatabaseStickyHeader;
					break;
				case "ourBusinessSustainable":
					imageProxy = OurBusinessSolarStickyHeader;
					break;
				case "ourBusinessMiniature":
					imageProxy = OurBusinessHomeConnectionStickyHeader;
					break;
				case "lorviRioElectricalDistribution":
					// This key has the lorviRio prefix but maps to an OurBusiness field.
					// The mapping is taken as it stands.
					imageProxy = OurBusinessMiniatureCircuitBreaker;
					break;
				case "ourBusinessValsalin":
					imageProxy = OurBusinessBuildingStickyHeader;
					break;
				// The readable key and the ID-style key share `LorviRioSmartTower`, which is
				// declared with `OfferingButton`.
				case "lorviRioRealWorldApps":
				case "9AAC600068":
					imageProxy = LorviRioSmartTower;
					break;
				case "lorviRioProductsAndSolutions":
					imageProxy = LorviRioDevice;
					break;
				case "ourBusinessGotthard":
					imageProxy = OurBusinessGotthard;
					break;
				case "ourBusinessConsorzio":
					imageProxy = OurBusinessConsorzio;
					break;
				// These uppercase filter keys map onto the `*48IconSource` fields, each declared
				// with `OfferingButton` kind. The key is matched literally, symbols included.
				case "PRODUCT_GROUP":
					imageProxy = ProductGroup48IconSource;
					break;
				case "ALL":
					imageProxy = All48IconSource;
					break;
				case "NEW&^@":
					imageProxy = New48IconSource;
					break;
				case "BUSINESS":
					imageProxy = Business48IconSource;
					break;
				case "INDUSTRY":
					imageProxy = Industry48IconSource;
					break;
				case "9AAC400001Z":
					imageProxy = IndustryPowerTransmitter;
					break;
				case "9AAC400002Z":
					imageProxy = IndustryModem;
					break;
				case "9AAC400003Z":
					imageProxy = IndustryEnviromentCare;
					break;
				case "9AAC400004Z":
					imageProxy = IndustryEscalator;
					break;
				case "9AAC400005Z":
					imageProxy = IndustryCoalPlant;
					break;
				case "9AAC400006Z":
					imageProxy = IndustryBottleGlass;
					break;
				// "SERVICE" returns `NewsService`, which is built from ourbusiness_wrench.svg, the
				// same file as `OurBusinessWrench` but with `OfferingButton` kind instead of
				// `BlackButton`.
				case "SERVICE":
					imageProxy = NewsService;
					break;
				case "OIL_GAS_CHEMICALS":
					// This is mapped to the valsalin icon, the same field that is not reached by
					// the "ourBusinessValsalin" key, which maps to a building header instead.
					imageProxy = OurBusinessValsalin;
					break;
				case "POWER_GENRATION_WATER":
					imageProxy = NewsPowerGeneration;
					break;
				// The "ah" keys lead to the `AdHoc*` proxies declared at the end of the class, all
				// with `OfferingButton` kind.
				case "ahHighlights":
					imageProxy = AdHocHighlightsIconSource;
					break;
				case "ahOverviewContent":
					imageProxy = AdHocOverviewIconSource;
					break;
				case "ahProducts":
					imageProxy = AdHocProductsIconSource;
					break;
				case "boundingAndPackaging":
					imageProxy = BusinessBundlingAndPackaging;
					break;
				case "9AAC133449":  //IA Energy Services
					imageProxy = IAEnergyServicesIconSource;
					break;
				case "IACement":
					imageProxy = IndustryCement;
					break;
				case "9AAC124956":
					imageProxy = IndustryChemical;
					break;
				case "IAMining":
					imageProxy = IndustryMining;
					break;
				case "9AAC123932": //IA Oil & Gas
					imageProxy = IndustryIAOilAndGas;
					break;
				case "9AAC800262": //Pharmaceutical
					imageProxy = IndustryPharmaceutical;
					break;
				case "9AAC910038": //PG
					imageProxy = IndustryPowerGeneration;
					break;
				case "IAPulpAndPaper":
					imageProxy = IndustryPulpAndPaper;
					break;
				// Two ID-style keys lead to the one `IndustryWater` instance.
				case "9AAC600034":
				case "9AAC135257": //IA Water
					imageProxy = IndustryWater;
					break;
				// The four "IT" keys are the only path to the private `BevIT*` fields, which no
				// public member exposes.
				case "ITBLD":
					imageProxy = BevITBLDCategoryIconSource;
					break;
				case "ITMCH":
					imageProxy = BevITMCHCategoryIconSource;
					break;
				case "ITMOB":
					imageProxy = BevITMOBCategoryIconSource;
					break;
				case "ITIND":
					imageProxy = BevITINDCategoryIconSource;
					break;
				// Unmatched keys keep the `DefaultItemIconSource` value assigned before the
				// switch.
				default:
					break;
			}
			// The returned proxy is one of the static instances, never a new object, so callers
			// share it.
			return imageProxy;
		}

		/// <summary>
		/// Reads an optional button kind encoded in the image ID. Worked trace:
		/// "iconkind-BlackButton-7" starts with the prefix and splits into three parts. Because
		/// "BlackButton" is a defined name, the result is `BlackButton`. "iconkind-BlackButton" has
		/// only two parts and returns `OfferingButton`, as does any ID without the prefix.
		/// </summary>
		private static IconButtonKinds ParseContentItemIconIconKind(string iconImageId)
		{
			//iconkind-if-5
			if (iconImageId.StartsWith("iconkind-"))
			{
				// Splitting on every '-' means extra dashes only add parts. "iconkind-White-a-b"
				// yields four parts and still uses "White" from index 1.
				string[] parts = iconImageId.Split('-');
				// The length check requires something after the kind name. `Enum.IsDefined` with a
				// string matches names exactly and case-sensitively, so "whitebutton" fails here.
				// Checking first also keeps `Enum.Parse` from throwing `ArgumentException` on an
				// unknown name.
				if (parts.Length > 2 && Enum.IsDefined(typeof(IconButtonKinds), parts[1]))
				{
					// `Parse` cannot fail at this point, because `IsDefined` has just accepted the
					// same string.
					return (IconButtonKinds)Enum.Parse(typeof(IconButtonKinds), parts[1]);
				}
			}
			// The fallback kind matches the kind of `DefaultItemIconSource`, so unparsed IDs look
			// like the table's default icons.
			return IconButtonKinds.OfferingButton;
		}

		/// <summary>
		/// Makes every later `GetImageProxyByKey` call go back to `IOfflineImagesService` for each
		/// ID, for example after offline images have changed.
		/// </summary>
		public static void ClearContentItemIconsCache()
		{
			// A fresh dictionary is assigned rather than the old one cleared. Proxies already
			// handed out are neither disposed nor changed here; the old dictionary simply stops
			// being referenced from this class.
			_contentItemIconsCache = new Dictionary<string, ImageProxy>();
		}

		/// <summary>
		/// Private proxies reached only through the "IT" keys in the fallback switch. Static field
		/// initializers run in textual order, and all of them complete before any method of this
		/// class executes, so the switch never sees an unset field.
		/// </summary>
		private static readonly ImageProxy BevITBLDCategoryIconSource = new ImageProxy("bev_ITBLD.svg", IconButtonKinds.OfferingButton);
		private static readonly ImageProxy BevITINDCategoryIconSource = new ImageProxy("bev_ITIND.svg", IconButtonKinds.OfferingButton);
		private static readonly ImageProxy BevITMCHCategoryIconSource = new ImageProxy("bev_ITMCH.svg", IconButtonKinds.OfferingButton);
		private static readonly ImageProxy BevITMOBCategoryIconSource = new ImageProxy("bev_ITMOB.svg", IconButtonKinds.OfferingButton);

		/// <summary>
		/// The trailing float argument gives this proxy a different setting from the other black
		/// icons; the logo fields below use the same constructor with other values.
		/// </summary>
		public static readonly ImageProxy ErrorIconSource = new ImageProxy("error.svg", IconButtonKinds.BlackButton, 4f);
		public static readonly ImageProxy DocumentIconSource = new ImageProxy("file.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy UpdateContentIconSource = new ImageProxy("update-content.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy UpdateDocumentsIconSource = new ImageProxy("update-documents.svg", IconButtonKinds.BlackButton);

		/// <summary>
		/// Document-type icons, each a distinct file with `FileIconButton` kind. The exception is
		/// the Chinese FAQ entry, which uses the single-argument constructor and so takes whatever
		/// kind that constructor applies.
		/// </summary>
		public static readonly ImageProxy FileCertificateIconSource = new ImageProxy("file-certificate.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy FileCheckListIconSource = new ImageProxy("file-check-list.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy FileLeafletIconSource = new ImageProxy("file-leaflet.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy FileReferenceCaseStudyIconSource = new ImageProxy("file-reference-case-study.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy FileReferenceListIconSource = new ImageProxy("file-reference-list.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy FileBrochureIconSource = new ImageProxy("file-brochure.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy FileCatalogueIconSource = new ImageProxy("file-catalogue.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy FileDataSheetIconSource = new ImageProxy("file-data-sheet.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy FileDeclarationOfConformityIconSource = new ImageProxy("file-declaration-of-conformity.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy FileFAQIconSource = new ImageProxy("file-faq.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy FileFAQChineseIconSource = new ImageProxy("file-faq-chinese.svg");
		public static readonly ImageProxy FileListIconSource = new ImageProxy("file-list.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy FileInstructionIconSource = new ImageProxy("file-instruction.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy FileManualIconSource = new ImageProxy("file-manual.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy FilePresentationIconSource = new ImageProxy("file-presentation.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy FileProductGuideIconSource = new ImageProxy("file-product-guide.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy FileTechnicalPublicationIconSource = new ImageProxy("file-technical-publication.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy FileVideoIconSource = new ImageProxy("file-video.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy FileGuideIconSource = new ImageProxy("file-guide.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy FileTechnicalSpecification = new ImageProxy("file-technical-specification.svg", IconButtonKinds.FileIconButton);

		/// <summary>
		/// file.svg appears in three fields. `DocumentIconSource` and `DocumentBlackIconSource` are
		/// built with identical arguments, while this one uses `FileIconButton`.
		/// </summary>
		public static readonly ImageProxy DocumentIconFileIconStyleSource = new ImageProxy("file.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy ProductIconSourceFileIconStyle = new ImageProxy("product-32.svg", IconButtonKinds.FileIconButton);
		public static readonly ImageProxy DocumentBlackIconSource = new ImageProxy("file.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy DocumentationSectionIconSource = new ImageProxy("doc-section24.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy DocumentationSection32IconSource = new ImageProxy("doc-section32.svg", IconButtonKinds.BlackButton);
		/// <summary>
		/// `FileIconColor` is shared with `InternalContentIconSource`,
		/// `UpdateAvailableDarkImageSource` and `NoDocumentsIconSource`, but each uses a different
		/// file.
		/// </summary>
		public static readonly ImageProxy InternalIconSource = new ImageProxy("file-lock.svg", IconButtonKinds.FileIconColor);

		public static readonly ImageProxy DocumentAvailableOfflineIconSource = new ImageProxy("file-offline.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy KeyDocumentsIconSource = new ImageProxy("file-key.svg", IconButtonKinds.BlackButton);

		/// <summary>
		/// Most `OurBusiness*` fields use `BlackButton`. A few are declared with `OfferingButton`
		/// because the fallback switch returns them for section keys; the rest use the
		/// single-argument constructor.
		/// </summary>
		public static readonly ImageProxy OurBusinessDrops = new ImageProxy("ourbusiness_drops.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessThermo = new ImageProxy("ourbusiness_thermo.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessSwitchgear = new ImageProxy("ourbusiness_switchgear.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessSecurity = new ImageProxy("ourbusiness_security.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessGotthard = new ImageProxy("ourbusiness_gotthard.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy OurBusinessHome = new ImageProxy("ourbusiness_home.svg", IconButtonKinds.OfferingButton);
		/// <summary>
		/// Same file as `OurBusinessHome` but built with the single-argument constructor, so the
		/// two differ only in kind.
		/// </summary>
		public static readonly ImageProxy OurBusinessHomeBlack = new ImageProxy("ourbusiness_home.svg");
		public static readonly ImageProxy OurBusinessValsalin = new ImageProxy("ourbusiness_valsalin.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy OurBusinessMiniatureCircuitBreaker = new ImageProxy("ourbusiness_miniaturecircuitbreaker.svg", IconButtonKinds.OfferingButton);
		/// <summary>
		/// Built from upload_icon.svg, the same file as `OurBusinessUpload`, but with
		/// `OfferingButton` kind. This field is what the "ourBusinessConsorzio" key returns.
		/// </summary>
		public static readonly ImageProxy OurBusinessConsorzio = new ImageProxy("upload_icon.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy OurBusinessArrows = new ImageProxy("ourbusiness_arrows.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessCost = new ImageProxy("ourbusiness_cost.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessWrench = new ImageProxy("ourbusiness_wrench.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessArrowsPart = new ImageProxy("ourbusiness_arrowsapart.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessCupcake = new ImageProxy("ourbusiness_cupcake.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessFactory = new ImageProxy("ourbusiness_factory.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessPowerswitch = new ImageProxy("ourbusiness_powerswitch.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessCircuitbreaker = new ImageProxy("ourbusiness_circuitbreaker.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessPower = new ImageProxy("ourbusiness_power.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessBulb = new ImageProxy("ourbusiness_bulb.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessEarthing = new ImageProxy("ourbusiness_earthing.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessPeople = new ImageProxy("ourbusiness_people.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessPerson = new ImageProxy("ourbusiness_person.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessBuildings = new ImageProxy("ourbusiness_buildings.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessChart = new ImageProxy("ourbusiness_chartincreasing.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessGlobe = new ImageProxy("ourbusiness_globe.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessSolar = new ImageProxy("ourbusiness_solar.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy OurBusinessGrid = new ImageProxy("ourbusiness_grid.svg", IconButtonKinds.BlackButton);
		/// <summary>
		/// This file is also used by `CustomerSupportIconSource`, with identical constructor
		/// arguments.
		/// </summary>
		public static readonly ImageProxy OurBusinessMoneyBag = new ImageProxy("ico_money_bag_48.svg");
		public static readonly ImageProxy OurBusinessLaptop = new ImageProxy("laptop_icon.svg");
		public static readonly ImageProxy OurBusinessRepair = new ImageProxy("repair_icon.svg");
		public static readonly ImageProxy OurBusinessUpload = new ImageProxy("upload_icon.svg");
		public static readonly ImageProxy OurBusinessTimeEfficiency = new ImageProxy("time_efficiency.svg");
		public static readonly ImageProxy OurBusinessMoneyCash = new ImageProxy("money_cash.svg");
		public static readonly ImageProxy OurBusinessPowerCharger = new ImageProxy("power_charger.svg");
		/// <summary>
		/// These header variants repeat the files of `OurBusinessGlobe`, `OurBusinessSolar` and
		/// `OurBusinessFactory` with `OfferingButton` kind. They are the fields the fallback switch
		/// returns for the matching section keys.
		/// </summary>
		public static readonly ImageProxy OurBusinessGlobeStickyHeader = new ImageProxy("ourbusiness_globe.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy OurBusinessSolarStickyHeader = new ImageProxy("ourbusiness_solar.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy OurBusinessFactoryStickyHeader = new ImageProxy("ourbusiness_factory.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy OurBusinessBuildingStickyHeader = new ImageProxy("building.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy OurBusinessDatabaseStickyHeader = new ImageProxy("database.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy OurBusinessHomeConnectionStickyHeader = new ImageProxy("home_connection.svg", IconButtonKinds.OfferingButton);

		/// <summary>
		/// This shares cloud_gear.svg with LorviRioCloud. This field uses the default kind,
		/// while the other uses OfferingButton.
		/// </summary>
		public static readonly ImageProxy LorviRioGrid = new ImageProxy("cloud_gear.svg");
		/// <summary>
		/// `LorviRio*` fields from here to `LorviRioIntuitiveSystem` use the single-argument
		/// constructor. The four that follow use `OfferingButton` and are returned by the fallback
		/// switch.
		/// </summary>
		public static readonly ImageProxy LorviRioAward = new ImageProxy("award.svg");
		public static readonly ImageProxy LorviRioRobot = new ImageProxy("robot.svg");
		public static readonly ImageProxy LorviRioLowVoltageProducts = new ImageProxy("low_voltage_product.svg");
		public static readonly ImageProxy LorviRioElevator = new ImageProxy("elevator.svg");
		public static readonly ImageProxy LorviRioMobile = new ImageProxy("mobile.svg");
		public static readonly ImageProxy LorviRioMagnifyingGlass = new ImageProxy("magnifying_glass.svg");
		public static readonly ImageProxy LorviRioThumb = new ImageProxy("thumbs_up.svg");
		public static readonly ImageProxy LorviRioIntuitiveSystem = new ImageProxy("intuitive_system.svg");
		public static readonly ImageProxy LorviRioSmartTower = new ImageProxy("smart_tower.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy LorviRioDevice = new ImageProxy("device.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy LorviRioManualMonitoring = new ImageProxy("manual_monitoring.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy LorviRioCloud = new ImageProxy("cloud_gear.svg", IconButtonKinds.OfferingButton);

		/// <summary>
		/// Same file as `FileVideoIconSource`, but built with the single-argument constructor
		/// instead of `FileIconButton`.
		/// </summary>
		public static readonly ImageProxy DocumentVideoAvailableOffline = new ImageProxy("file-video.svg");
		public static readonly ImageProxy InternalContentIconSource = new ImageProxy("lock.svg", IconButtonKinds.FileIconColor);
		public static readonly ImageProxy ProductIconSource32 = new ImageProxy("product-32.svg");

		public static readonly ImageProxy InfoIconSource24 = new ImageProxy("info-24.svg");
		public static readonly ImageProxy ProductFamilyIconSource24 = new ImageProxy("cube.svg");

		public static readonly ImageProxy ContactInfoImage = new ImageProxy("info.svg", IconButtonKinds.White);
		/// <summary>
		/// The two-file constructor takes arrow-left first and arrow-right second.
		/// `ForwardButtonIconSource` passes the same pair in reverse order, and the back-button
		/// fields below use this order with other kinds.
		/// </summary>
		public static readonly ImageProxy BackImage = new ImageProxy("arrow-left.svg", "arrow-right.svg", IconButtonKinds.AlwaysWhite);

		public static readonly ImageProxy SearchIconSource = new ImageProxy("search.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy DashboardIconSource = new ImageProxy("home.svg", IconButtonKinds.White);
		public static readonly ImageProxy WhatsNewIconSource = new ImageProxy("ico_whats_new.svg", IconButtonKinds.White);
		/// <summary>
		/// The two refresh.svg entries differ only in kind: `FileIconColor` here and `LightGray` on
		/// the next line.
		/// </summary>
		public static readonly ImageProxy UpdateAvailableDarkImageSource = new ImageProxy("refresh.svg", IconButtonKinds.FileIconColor);
		public static readonly ImageProxy DisabledUpdateAvailableDarkImageSource = new ImageProxy("refresh.svg", IconButtonKinds.LightGray);
		public static readonly ImageProxy PlayIconSource = new ImageProxy("play.svg", IconButtonKinds.Drawer);
		public static readonly ImageProxy StopIconSourceWhite = new ImageProxy("stop.svg", IconButtonKinds.White);
		public static readonly ImageProxy PauseIconSourceWhite = new ImageProxy("pause.svg", IconButtonKinds.White);
		public static readonly ImageProxy Settings24ButtonIconSource = new ImageProxy("settings-24.svg");
		public static readonly ImageProxy Tools32ButtonIconSource = new ImageProxy("services-32.svg");
		public static readonly ImageProxy Tools24ButtonIconSource = new ImageProxy("services-24.svg");
		public static readonly ImageProxy CopyIcon = new ImageProxy("copy.svg");
		public static readonly ImageProxy PasteIcon = new ImageProxy("paste.svg");
		public static readonly ImageProxy RightArrowIcon = new ImageProxy("arrow-right.svg");
		public static readonly ImageProxy LeftArrowIcon = new ImageProxy("arrow-left.svg");
		public static readonly ImageProxy ApplicationIconSource = new ImageProxy("application.svg", IconButtonKinds.BlackButton);
		/// <summary>
		/// services-24.svg is shared with `Tools24ButtonIconSource` and `IndustryIconSource`, and
		/// tools-24.svg with `Services24ButtonIconSource`, so the field names do not match their
		/// file names.
		/// </summary>
		public static readonly ImageProxy ServiceOfferingIconSource = new ImageProxy("services-24.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy InstallBaseIconSource = new ImageProxy("tools-24.svg");
		public static readonly ImageProxy IndustryIconSource = new ImageProxy("services-24.svg");
		public static readonly ImageProxy Services32ButtonIconSource = new ImageProxy("tools-32.svg");
		public static readonly ImageProxy IAServices32ButtonIconSource = new ImageProxy("ia_services.svg");
		/// <summary>
		/// Same file as `IAServices32ButtonIconSource`, but with `OfferingButton` kind. This is the
		/// proxy the fallback switch returns for the key marked as IA Energy Services.
		/// </summary>
		public static readonly ImageProxy IAEnergyServicesIconSource = new ImageProxy("ia_services.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy Services24ButtonIconSource = new ImageProxy("tools-24.svg");
		public static readonly ImageProxy Offering32ButtonIconSource = new ImageProxy("offering-32.svg");
		public static readonly ImageProxy Offering24ButtonIconSource = new ImageProxy("offering-24.svg");
		public static readonly ImageProxy MyIndustry32ButtonIconSource = new ImageProxy("my-industry-32.svg");
		public static readonly ImageProxy MyIndustry24ButtonIconSource = new ImageProxy("my-industry-24.svg");
		public static readonly ImageProxy MyBusiness32ButtonIconSource = new ImageProxy("my-business-32.svg");
		public static readonly ImageProxy MyBusiness24ButtonIconSource = new ImageProxy("my-business-24.svg");
		public static readonly ImageProxy LoyaltyOffersButtonIconSource = new ImageProxy("loyalty_offers.svg");
		public static readonly ImageProxy CalculatorsButtonIconSource = new ImageProxy("calculators.svg");
		public static readonly ImageProxy Events24ButtonIconSource = new ImageProxy("events-24.svg");
		public static readonly ImageProxy Events32ButtonIconSource = new ImageProxy("events-32.svg");
		public static readonly ImageProxy News32ButtonIconSource = new ImageProxy("news-32.svg");

		/// <summary>
		/// Both close icons load x.svg; one is `White` and the other `RedButton`.
		/// </summary>
		public static readonly ImageProxy CloseButtonIconSource = new ImageProxy("x.svg", IconButtonKinds.White);
		public static readonly ImageProxy CloseRedButtonIconSource = new ImageProxy("x.svg", IconButtonKinds.RedButton);
		public static readonly ImageProxy BackButtonIconSource = new ImageProxy("arrow-left.svg", "arrow-right.svg", IconButtonKinds.RedButton);
		public static readonly ImageProxy SalesModeBackButtonIconSource = new ImageProxy("arrow-left.svg", "arrow-right.svg");
		public static readonly ImageProxy ForwardButtonIconSource = new ImageProxy("arrow-right.svg", "arrow-left.svg", IconButtonKinds.White);
		public static readonly ImageProxy OpenInExternalAppButtonIconSource = new ImageProxy("share.svg", IconButtonKinds.White);
		public static readonly ImageProxy OpenInExternalBrowserButtonIconSource = new ImageProxy("globe.svg", IconButtonKinds.White);
		public static readonly ImageProxy LojaStoreCartButtonIconSource = new ImageProxy("dravevio_cart_24.svg", IconButtonKinds.White);
		public static readonly ImageProxy AddToPortfolioButtonIconSource = new ImageProxy("add-to-portfolio.svg", IconButtonKinds.White);
		public static readonly ImageProxy OpenInNewWindow = new ImageProxy("open_in_new_window.svg", IconButtonKinds.White);

		public static readonly ImageProxy WhatsNew161IconSource = new ImageProxy("whatsnew161.svg");
		public static readonly ImageProxy WhatsNew162IconSource = new ImageProxy("whatsnew162.svg");
		public static readonly ImageProxy WhatsNew163IconSource = new ImageProxy("whatsnew163.svg");
		public static readonly ImageProxy WhatsNew164IconSource = new ImageProxy("whatsnew164.svg");

		public static readonly ImageProxy NewsNotifications32IconSource = new ImageProxy("notification-32.svg");
		public static readonly ImageProxy NewsNotifications24IconSource = new ImageProxy("notification-24.svg");

		/// <summary>
		/// Returned by the uppercase filter keys in the fallback switch ("BUSINESS", "INDUSTRY",
		/// "ALL", the "NEW" key and "PRODUCT_GROUP").
		/// </summary>
		public static readonly ImageProxy Business48IconSource = new ImageProxy("business48.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy Industry48IconSource = new ImageProxy("industries48.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy All48IconSource = new ImageProxy("all48.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy New48IconSource = new ImageProxy("new48.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy ProductGroup48IconSource = new ImageProxy("product48.svg", IconButtonKinds.OfferingButton);

		public static readonly ImageProxy AddToPortfolioButtonIconSourceDrawer = new ImageProxy("add-to-portfolio.svg");

		/// <summary>
		/// One logo file in three variants, all with `IconButtonKinds.None`. They differ only in
		/// the absent, 2f or 4f trailing argument.
		/// </summary>
		public static readonly ImageProxy LogoImageSource = new ImageProxy("dravevio_logo.svg", IconButtonKinds.None);
		public static readonly ImageProxy LogoBigImageSource = new ImageProxy("dravevio_logo.svg", IconButtonKinds.None, 2f);
		public static readonly ImageProxy LogoBiggerImageSource = new ImageProxy("dravevio_logo.svg", IconButtonKinds.None, 4f);

		public static readonly ImageProxy FavoritesImageProxy = new ImageProxy("folder-star.svg");
		public static readonly ImageProxy NewPortfolioImageBlack = new ImageProxy("folder-plus.svg");
		public static readonly ImageProxy SendMailIconSource = new ImageProxy("envelope.svg", IconButtonKinds.White);
		public static readonly ImageProxy DocumentFolderIconSource = new ImageProxy("folder.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy MySelectionIconSource = new ImageProxy("myselection.svg", IconButtonKinds.White);
		public static readonly ImageProxy MySelectionIconSource32 = new ImageProxy("myselection32.svg", IconButtonKinds.White);

		/// <summary>
		/// Selection-state icons: untick.svg appears as `RedButton` here and as `LightGray` in
		/// `UnselectedImageSource`, while tick.svg uses `None`.
		/// </summary>
		public static readonly ImageProxy UnselectedPicker = new ImageProxy("untick.svg", IconButtonKinds.RedButton);
		public static readonly ImageProxy Barcode32IconSource = new ImageProxy("barcode-32.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy Barcode24IconSource = new ImageProxy("barcode-24.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy CreatePdfIconSource = new ImageProxy("create-pdf.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy CreatePdfButtonIconSource = new ImageProxy("create-pdf-button.svg", IconButtonKinds.White);
		public static readonly ImageProxy FileUserIconSource = new ImageProxy("file-user.svg");
		public static readonly ImageProxy SelectAllButtonIconSource = new ImageProxy("selectall.svg");
		public static readonly ImageProxy UnselectAllButtonIconSource = new ImageProxy("deselectall.svg");
		public static readonly ImageProxy SaveButtonIconSource = new ImageProxy("save.svg");
		public static readonly ImageProxy SelectedImageSource = new ImageProxy("tick.svg", IconButtonKinds.None);
		public static readonly ImageProxy UnselectedImageSource = new ImageProxy("untick.svg", IconButtonKinds.LightGray);
		public static readonly ImageProxy BreadcrumbSource = new ImageProxy("breadcrumb.svg", IconButtonKinds.LightGray);
		/// <summary>
		/// The starting value and final fallback of `GetImageProxyByKeyFallback`. It is declared as
		/// `OfferingButton`, matching the default kind returned by `ParseContentItemIconIconKind`.
		/// </summary>
		public static readonly ImageProxy DefaultItemIconSource = new ImageProxy("default_item.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy EConfigIconSource = new ImageProxy("econfig.svg");
		public static readonly ImageProxy TrainingIcon = new ImageProxy("training_icon.svg", IconButtonKinds.BlackButton);
		public static readonly ImageProxy DocumentationItemListIcon24 = new ImageProxy("doc-section24.svg");
		public static readonly ImageProxy ExpandDownIcon = new ImageProxy("expand-down-icon.svg");
		/// <summary>
		/// Each expand direction comes as a pair: the single-argument constructor and a `RedButton`
		/// copy of the same file.
		/// </summary>
		public static readonly ImageProxy ExpandDownIconRed = new ImageProxy("expand-down-icon.svg", IconButtonKinds.RedButton);
		public static readonly ImageProxy ExpandUpIcon = new ImageProxy("expand-up-icon.svg");
		public static readonly ImageProxy ExpandUpIconRed = new ImageProxy("expand-up-icon.svg", IconButtonKinds.RedButton);
		public static readonly ImageProxy ExpandRightIcon = new ImageProxy("expand-right-icon.svg");
		public static readonly ImageProxy ExpandRightIconRed = new ImageProxy("expand-right-icon.svg", IconButtonKinds.RedButton);
		/// <summary>
		/// The documentation flag and favourite icons pair the single-argument constructor with a
		/// `LightGray` copy; the filter icon pairs it with `RedButton`.
		/// </summary>
		public static readonly ImageProxy DocumentationSectionFlagIconBlack = new ImageProxy("documentation_flag.svg");
		public static readonly ImageProxy DocumentationSectionFlagIconLightGray = new ImageProxy("documentation_flag.svg", IconButtonKinds.LightGray);
		public static readonly ImageProxy DocumentationSectionFavoriteIconBlack = new ImageProxy("documentation_fav.svg");
		public static readonly ImageProxy DocumentationSectionFavoriteIconLightGray = new ImageProxy("documentation_fav.svg", IconButtonKinds.LightGray);
		public static readonly ImageProxy FilterBlack = new ImageProxy("documentation_filters.svg");
		public static readonly ImageProxy FilterRed = new ImageProxy("documentation_filters.svg", IconButtonKinds.RedButton);
		public static readonly ImageProxy DocumentationSectionReset = new ImageProxy("documentation_reset.svg");
		public static readonly ImageProxy DocumentationSectionRemove = new ImageProxy("documentation_remove.svg");
		public static readonly ImageProxy SelectedMarkImageSource = new ImageProxy("selected_mark.svg", IconButtonKinds.AlwaysWhite);
		public static readonly ImageProxy SelectedMarkInactiveImageSource = new ImageProxy("selected_mark.svg", IconButtonKinds.LightGray);
		/// <summary>
		/// Ten numbered `OfferingButton` icons with one file each, distinct from the private
		/// `BevIT*` fields used by the switch.
		/// </summary>
		public static readonly ImageProxy Bev0IconSource = new ImageProxy("bev_0.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy Bev1IconSource = new ImageProxy("bev_1.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy Bev2IconSource = new ImageProxy("bev_2.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy Bev3IconSource = new ImageProxy("bev_3.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy Bev4IconSource = new ImageProxy("bev_4.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy Bev5IconSource = new ImageProxy("bev_5.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy Bev6IconSource = new ImageProxy("bev_6.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy Bev7IconSource = new ImageProxy("bev_7.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy Bev8IconSource = new ImageProxy("bev_8.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy Bev9IconSource = new ImageProxy("bev_9.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy RenameIconSource = new ImageProxy("rename.svg", IconButtonKinds.White);
		public static readonly ImageProxy DownloadIconSource = new ImageProxy("download.svg");
		public static readonly ImageProxy DownloadForTopBarIconSource = new ImageProxy("download_for_topbar.svg");
		public static readonly ImageProxy DownloadIconSourceRedSmall = new ImageProxy("download.svg", IconButtonKinds.RedButton);
		public static readonly ImageProxy DeleteIconSource = new ImageProxy("delete.svg", IconButtonKinds.White);
		/// <summary>
		/// Uses `FileIconColor` with a 2f trailing argument, the same value as
		/// `LogoBigImageSource`.
		/// </summary>
		public static readonly ImageProxy NoDocumentsIconSource = new ImageProxy("more-documents.svg", IconButtonKinds.FileIconColor, 2f);
		public static readonly ImageProxy SupportIconSource = new ImageProxy("support.svg", IconButtonKinds.BlackButton);

		/// <summary>
		/// Unlike the other fields, these two are not readonly, so any code with access can replace
		/// them. Readers see whichever instance is assigned at the time they read it.
		/// </summary>
		public static ImageProxy ProductPageIconSource = new ImageProxy("home.svg", IconButtonKinds.White);
		public static ImageProxy ProductBrowserIconSource = new ImageProxy("search.svg", IconButtonKinds.White);

		public static readonly ImageProxy HamburgerIconSource = new ImageProxy("hamburger.svg");
		public static readonly ImageProxy SortIconSource = new ImageProxy("sort-orders.svg");
		public static readonly ImageProxy ShowMoreIconSource = new ImageProxy("show-more.svg", IconButtonKinds.RedButton);

		public static readonly ImageProxy WechatQrCodeImage = new ImageProxy("wechat_qrcode.svg", IconButtonKinds.White);

		/// <summary>
		/// `Offering*` proxies are returned by the "PN" keys and one ID-style key in the fallback
		/// switch.
		/// </summary>
		public static readonly ImageProxy OfferingBuildingAutomation = new ImageProxy("offering-building-automation.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy OfferingElectricalDistribution = new ImageProxy("offering-electrical-distribution.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy OfferingElectricalInstallation = new ImageProxy("offering-electrical-installation.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy OfferingIndustrialAutomation = new ImageProxy("offering-industrial-automation.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy OfferingMediumVoltage = new ImageProxy("offering-medium-voltage.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy OfferingResidentialProducts = new ImageProxy("offering-residential-products.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy OfferingSafety = new ImageProxy("offering-safety.svg", IconButtonKinds.OfferingButton);

		/// <summary>
		/// Returned by the "serviceOfferings", "lifeCycle" and "installBase" keys.
		/// </summary>
		public static readonly ImageProxy ServicesBrowseOffering = new ImageProxy("services-browse-offering.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy ServicesLifecycleManagement = new ImageProxy("services-lifecycle-management.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy ServicesSelectInstallBase = new ImageProxy("services-select-install-base.svg", IconButtonKinds.OfferingButton);

		/// <summary>
		/// `Industry*` proxies are all declared with `OfferingButton` and returned by the industry
		/// keys of the fallback switch. `IndustrySolar` is returned only when the dashboard flag is
		/// false.
		/// </summary>
		public static readonly ImageProxy IndustryBuildings = new ImageProxy("industry_buildings.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustrySmartSensor = new ImageProxy("industry_smart_sensor.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryFood = new ImageProxy("industry_food.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryMarine = new ImageProxy("industry_marine.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryOilGas = new ImageProxy("industry-oil-gas.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryRail = new ImageProxy("industry_rail.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustrySolar = new ImageProxy("industry_solar.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryEV = new ImageProxy("industry_ev.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryWindmill = new ImageProxy("industry_windmill.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryDatacenters = new ImageProxy("industry_datacenters.svg", IconButtonKinds.OfferingButton);

		/// <summary>
		/// Each of these is returned by exactly one of the "9AAC4000..Z" keys in the switch.
		/// </summary>
		public static readonly ImageProxy IndustryEscalator = new ImageProxy("industry_escalator.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryBottleGlass = new ImageProxy("industry_bottle_glass.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryCoalPlant = new ImageProxy("industry_coal_plant.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryEnviromentCare = new ImageProxy("industry_environment_care.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryModem = new ImageProxy("industry_modem.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryPowerTransmitter = new ImageProxy("industry_power_transmitter.svg", IconButtonKinds.OfferingButton);

		/// <summary>
		/// `IndustryIAOilAndGas` uses a different file from `IndustryOilGas`, and the two are
		/// reached through different keys.
		/// </summary>
		public static readonly ImageProxy IndustryCement = new ImageProxy("industry_cement.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryChemical = new ImageProxy("industry_chemical.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryMining = new ImageProxy("industry_mining.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryIAOilAndGas = new ImageProxy("industry_ia_oilandgas.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryPharmaceutical = new ImageProxy("industry_pharmaceutical.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryPowerGeneration = new ImageProxy("industry_powergeneration.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryPulpAndPaper = new ImageProxy("industry_pulpandpaper.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryWater = new ImageProxy("industry_water.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryInfrastructureAir = new ImageProxy("industry_infrastructure_air.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy IndustryInfrastructureLand = new ImageProxy("industry_infrastructure_land.svg", IconButtonKinds.OfferingButton);


		/// <summary>
		/// The `Business*` proxies use the single-argument constructor and are returned by the
		/// "J2DBN" keys and "boundingAndPackaging". "J2DBNINN" maps to `OurBusinessBuildings`
		/// instead.
		/// </summary>
		public static readonly ImageProxy BusinessDesignConsultant = new ImageProxy("consultant.svg");
		public static readonly ImageProxy BusinessDistribution = new ImageProxy("distribution.svg");
		public static readonly ImageProxy BusinessInstaller = new ImageProxy("installer.svg");
		public static readonly ImageProxy BusinessPanelBuilder = new ImageProxy("panelbuilder.svg");
		public static readonly ImageProxy BusinessEngineering = new ImageProxy("engineering.svg");
		public static readonly ImageProxy BusinessSystemIntegrator = new ImageProxy("systemintegrator.svg");
		public static readonly ImageProxy BusinessManufacturer = new ImageProxy("manufacturer.svg");
		public static readonly ImageProxy BusinessBundlingAndPackaging = new ImageProxy("bundling_and_packaging.svg");



		/// <summary>
		/// Full-size carousel artwork, each file also appearing in the matching `*Small` field
		/// below.
		/// </summary>
		public static readonly ImageProxy CarouselProductsImage0 = new ImageProxy("section1_prod1.svg");
		public static readonly ImageProxy CarouselProductsImage1 = new ImageProxy("section1_prod2.svg");
		public static readonly ImageProxy CarouselProductsImage2 = new ImageProxy("section1_prod3.svg");
		public static readonly ImageProxy CarouselProductsImage3 = new ImageProxy("section1_prod4.svg");
		public static readonly ImageProxy CarouselProductsImage4 = new ImageProxy("section1_prod5.svg");
		public static readonly ImageProxy CarouselEventsImage0 = new ImageProxy("section2_calendar.svg");
		public static readonly ImageProxy CarouselSupportImage = new ImageProxy("section3_headphones.svg");
		public static readonly ImageProxy CarouselServiceImage = new ImageProxy("section4_tools.svg");
		public static readonly ImageProxy CarouselSolutionsImage0 = new ImageProxy("section5_biz1.svg");
		public static readonly ImageProxy CarouselSolutionsImage1 = new ImageProxy("section5_biz2.svg");
		public static readonly ImageProxy CarouselSolutionsImage2 = new ImageProxy("section5_biz3.svg");
		public static readonly ImageProxy CarouselNewsImage = new ImageProxy("section6_news.svg");

		/// <summary>
		/// Same files as the full-size carousel fields, with `scaleFactor` set to 0.5f.
		/// </summary>
		public static readonly ImageProxy CarouselProductsImageSmall0 = new ImageProxy("section1_prod1.svg", scaleFactor: 0.5f);
		public static readonly ImageProxy CarouselProductsImageSmall1 = new ImageProxy("section1_prod2.svg", scaleFactor: 0.5f);
		public static readonly ImageProxy CarouselProductsImageSmall2 = new ImageProxy("section1_prod3.svg", scaleFactor: 0.5f);
		public static readonly ImageProxy CarouselProductsImageSmall3 = new ImageProxy("section1_prod4.svg", scaleFactor: 0.5f);
		public static readonly ImageProxy CarouselProductsImageSmall4 = new ImageProxy("section1_prod5.svg", scaleFactor: 0.5f);
		public static readonly ImageProxy CarouselEventsImageSmall0 = new ImageProxy("section2_calendar.svg", scaleFactor: 0.5f);
		public static readonly ImageProxy CarouselSupportImageSmall = new ImageProxy("section3_headphones.svg", scaleFactor: 0.5f);
		public static readonly ImageProxy CarouselServiceImageSmall = new ImageProxy("section4_tools.svg", scaleFactor: 0.5f);
		public static readonly ImageProxy CarouselSolutionsImageSmall0 = new ImageProxy("section5_biz1.svg", scaleFactor: 0.5f);
		public static readonly ImageProxy CarouselSolutionsImageSmall1 = new ImageProxy("section5_biz2.svg", scaleFactor: 0.5f);
		public static readonly ImageProxy CarouselSolutionsImageSmall2 = new ImageProxy("section5_biz3.svg", scaleFactor: 0.5f);
		public static readonly ImageProxy CarouselNewsImageSmall = new ImageProxy("section6_news.svg", scaleFactor: 0.5f);

		/// <summary>
		/// The predefined variants use the single-argument constructor, while the user-defined one
		/// uses `White`.
		/// </summary>
		public static readonly ImageProxy PredefinedPortfolio = new ImageProxy("ico_presentation_pred.svg");
		public static readonly ImageProxy InternalPredefinedPortfolio = new ImageProxy("ico_presentation_pred_lock.svg");
		public static readonly ImageProxy UserDefinedPortfolio = new ImageProxy("ico_presentation.svg", IconButtonKinds.White);

		/// <summary>
		/// Two of these support icons pass `scaleFactor` 1.5f; the others keep the constructor
		/// default.
		/// </summary>
		public static readonly ImageProxy CustomerSupportIconSource = new ImageProxy("ico_money_bag_48.svg");
		public static readonly ImageProxy TechnicalServiceIconSource = new ImageProxy("ico_repair_32.svg", scaleFactor: 1.5f);
		public static readonly ImageProxy SuperuserIconSource = new ImageProxy("ico_people_32.svg", scaleFactor: 1.5f);
		public static readonly ImageProxy ServicedeskIconSource = new ImageProxy("ico_customer_service_headphones_48.svg");
		public static readonly ImageProxy FeedbackIconSource = new ImageProxy("ico_think_48.svg");

		/// <summary>
		/// All `SocialButton` kind. `WechatIconSource` shares wechat32.svg with
		/// `WechatBlackIconSource`, which uses the single-argument constructor.
		/// </summary>
		public static readonly ImageProxy FacebookIconSource = new ImageProxy("facebook.svg", IconButtonKinds.SocialButton);
		public static readonly ImageProxy LinkedInIconSource = new ImageProxy("linkedin.svg", IconButtonKinds.SocialButton);
		public static readonly ImageProxy TwitterIconSource = new ImageProxy("twitter.svg", IconButtonKinds.SocialButton);
		public static readonly ImageProxy YoutubeIconSource = new ImageProxy("youtube.svg", IconButtonKinds.SocialButton);
		public static readonly ImageProxy WechatIconSource = new ImageProxy("wechat32.svg", IconButtonKinds.SocialButton);
		public static readonly ImageProxy ShareAppIconSource = new ImageProxy("share-dashboard.svg", IconButtonKinds.SocialButton);
		public static readonly ImageProxy OnlineServiceIconSource = new ImageProxy("online_service.svg", IconButtonKinds.SocialButton);

		public static readonly ImageProxy MyProfileIconSource = new ImageProxy("top_user.svg");
		public static readonly ImageProxy WechatBlackIconSource = new ImageProxy("wechat32.svg");

		/// <summary>
		/// `News*` proxies are returned by uppercase news keys in the fallback switch.
		/// `NewsPowerGeneration` is reached through "POWER_GENRATION_WATER", spelled exactly as in
		/// the case label.
		/// </summary>
		public static readonly ImageProxy NewsEmobility = new ImageProxy("news_emobility.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy NewsGrids = new ImageProxy("news_grids.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy NewsMicrogrids = new ImageProxy("news_microgrids.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy NewsOther = new ImageProxy("news_other.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy NewsLocal = new ImageProxy("news_local.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy NewsPowerGeneration = new ImageProxy("power_generation.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy NewsService = new ImageProxy("ourbusiness_wrench.svg", IconButtonKinds.OfferingButton);

		/// <summary>
		/// Control icons for the documents manager's cancel, resume and pause states.
		/// </summary>
		public static readonly ImageProxy DocumentsManagerCancel = new ImageProxy("documents_manager_cancel.svg");
		public static readonly ImageProxy DocumentsManagerResume = new ImageProxy("documents_manager_resume.svg");
		public static readonly ImageProxy DocumentsManagerPause = new ImageProxy("documents_manager_pause.svg");

		/// <summary>
		/// adhoc_48.svg appears twice: here with the single-argument constructor and in
		/// `AdHocOverviewIconSource` with `OfferingButton`. `AdHocProductsIconSource` reuses
		/// myselection48.svg.
		/// </summary>
		public static readonly ImageProxy AdHocDashboardIconSource = new ImageProxy("adhoc_48.svg");
		public static readonly ImageProxy ContactsDashboardIconSource = new ImageProxy("contacts.svg");
		public static readonly ImageProxy CampaignDashboardIconSource = new ImageProxy("firstaid.svg");
		public static readonly ImageProxy AdHocHamburgerIconSource = new ImageProxy("adhoc_24.svg");
		public static readonly ImageProxy AdHocHighlightsIconSource = new ImageProxy("adhoc_highlights.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy AdHocProductsIconSource = new ImageProxy("myselection48.svg", IconButtonKinds.OfferingButton);
		public static readonly ImageProxy AdHocOverviewIconSource = new ImageProxy("adhoc_48.svg", IconButtonKinds.OfferingButton);
	}

}
