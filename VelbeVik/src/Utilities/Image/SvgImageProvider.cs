/*
 * Keeps a fixed catalogue of ImageProxy objects and chooses one for a ContentItem; each proxy is
 * built from one or two SVG file names, an IconButtonKinds value and a numeric factor.
 * GetImageProxyByKey first asks the resolved ISvgIconService for a file name for the item's key.
 * If one comes back, it wraps it with ImageProxy.FromRawText and records it in a private
 * dictionary. Otherwise a case-sensitive switch maps known keys to catalogue fields, and any other
 * key to DefaultItemIconSource. ClearContentItemIconsCache empties that dictionary, while
 * ClearCache reaches every public static proxy by reflection and calls the proxy's own ClearCache.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.SvgIcons;

namespace VelbeVik.Utilities.Image
{
    /// <summary>
    /// Every field is static readonly and built independently of the others, so their declaration
    /// order carries no meaning. The runtime creates all of them when it initializes the class, at
    /// the latest on first use of any member, so every proxy below exists before the first lookup
    /// runs. A new icon needs a field here and, if content keys should select it, a case in
    /// GetByKeyFallback. The field must be public for ClearCache to reach it.
    /// </summary>
    public static class SvgImageProvider
    {
        /// <summary>
        /// Passes a factor of 4f where the plain document icons below pass 1; LogoBiggerImageSource
        /// is the only other proxy in the class built with 4.
        /// </summary>
        public static readonly ImageProxy ErrorIconSource = new ImageProxy("error.svg", IconButtonKinds.BlackButton, 4f);
        
        /// <summary>
        /// DocumentIconSource and DocumentBlackIconSource are built with identical arguments yet
        /// are two separate objects, so clearing or comparing one says nothing about the other.
        /// DocumentIconFileIconStyleSource loads the same file.svg with the FileIconButton kind
        /// instead.
        /// </summary>
        public static readonly ImageProxy DocumentIconSource = new ImageProxy("file.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy UpdateContentIconSource = new ImageProxy("update-content.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy UpdateDocumentsIconSource = new ImageProxy("update-documents.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// Most proxies in this document-type block pair a distinct file with FileIconButton and
        /// factor 1, so the entries differ mainly by file name. GetByKeyFallback returns none of
        /// them; they are reached only through their field names.
        /// </summary>
        public static readonly ImageProxy FileCertificateIconSource = new ImageProxy("file-certificate.svg", IconButtonKinds.FileIconButton, 1);
        public static readonly ImageProxy FileCheckListIconSource = new ImageProxy("file-check-list.svg", IconButtonKinds.FileIconButton, 1);
        public static readonly ImageProxy FileLeafletIconSource = new ImageProxy("file-leaflet.svg", IconButtonKinds.FileIconButton, 1);
        public static readonly ImageProxy FileReferenceCaseStudyIconSource = new ImageProxy("file-reference-case-study.svg", IconButtonKinds.FileIconButton, 1);
        public static readonly ImageProxy FileReferenceListIconSource = new ImageProxy("file-reference-list.svg", IconButtonKinds.FileIconButton, 1);
        
        public static readonly ImageProxy FileBrochureIconSource = new ImageProxy("file-brochure.svg", IconButtonKinds.FileIconButton, 1);
        public static readonly ImageProxy FileCatalogueIconSource = new ImageProxy("file-catalogue.svg", IconButtonKinds.FileIconButton, 1);
        public static readonly ImageProxy FileDataSheetIconSource = new ImageProxy("file-data-sheet.svg", IconButtonKinds.FileIconButton, 1);
        public static readonly ImageProxy FileDeclarationOfConformityIconSource = new ImageProxy("file-declaration-of-conformity.svg", IconButtonKinds.FileIconButton, 1);
        public static readonly ImageProxy FileFAQIconSource = new ImageProxy("file-faq.svg", IconButtonKinds.FileIconButton, 1);
        public static readonly ImageProxy FileFAQChineseIconSource = new ImageProxy("file-faq-chinese.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy FileListIconSource = new ImageProxy("file-list.svg", IconButtonKinds.FileIconButton, 1);
        public static readonly ImageProxy FileInstructionIconSource = new ImageProxy("file-instruction.svg", IconButtonKinds.FileIconButton, 1);
        public static readonly ImageProxy FileManualIconSource = new ImageProxy("file-manual.svg", IconButtonKinds.FileIconButton, 1);
        public static readonly ImageProxy FilePresentationIconSource = new ImageProxy("file-presentation.svg", IconButtonKinds.FileIconButton, 1);
        public static readonly ImageProxy FileProductGuideIconSource = new ImageProxy("file-product-guide.svg", IconButtonKinds.FileIconButton, 1);
        public static readonly ImageProxy FileTechnicalPublicationIconSource = new ImageProxy("file-technical-publication.svg", IconButtonKinds.FileIconButton, 1);
        public static readonly ImageProxy FileVideoIconSource = new ImageProxy("file-video.svg", IconButtonKinds.FileIconButton, 1);
        /// <summary>
        /// The literal 1f here and the integer 1 used by its neighbours convert to the same value.
        /// The mix of literals across the class therefore changes no factor.
        /// </summary>
        public static readonly ImageProxy FileGuideIconSource = new ImageProxy("file-guide.svg", IconButtonKinds.FileIconButton, 1f);
        public static readonly ImageProxy FileTechnicalSpecification = new ImageProxy("file-technical-specification.svg", IconButtonKinds.FileIconButton, 1);
        public static readonly ImageProxy DocumentIconFileIconStyleSource = new ImageProxy("file.svg", IconButtonKinds.FileIconButton, 1);
        
        public static readonly ImageProxy UILocation = new ImageProxy("ui_location2_24.svg", IconButtonKinds.BlackButton, 1f);
        public static readonly ImageProxy CallImage = new ImageProxy("dravevio-call.svg", IconButtonKinds.BlackButton, 1f);
        /// <summary>
        /// Shares product-32.svg with ProductIconSource32; the two differ only in kind,
        /// FileIconButton here and BlackButton there.
        /// </summary>
        public static readonly ImageProxy ProductIconSourceFileIconStyle = new ImageProxy("product-32.svg", IconButtonKinds.FileIconButton, 1);
        public static readonly ImageProxy DocumentBlackIconSource = new ImageProxy("file.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy DocumentationSectionIconSource = new ImageProxy("doc-section24.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy DocumentationSection32IconSource = new ImageProxy("doc-section32.svg", IconButtonKinds.BlackButton, 1);
        /// <summary>
        /// InternalIconSource and InternalContentIconSource both use the FileIconColor kind but
        /// load different files, file-lock.svg here and lock.svg further down.
        /// </summary>
        public static readonly ImageProxy InternalIconSource = new ImageProxy("file-lock.svg", IconButtonKinds.FileIconColor, 1);
        public static readonly ImageProxy DocumentAvailableOfflineIconSource = new ImageProxy("file-offline.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy KeyDocumentsIconSource = new ImageProxy("file-key.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// The OurBusiness proxies mix kinds. Most use BlackButton, while Gotthard, Home, Valsalin,
        /// MiniatureCircuitBreaker and Consorzio use OfferingButton. The fallback switch points
        /// into this block for the keys ourBusiness (Grid), J2DBNINN (Buildings), ourBusinessHome,
        /// ourBusinessGotthard, ourBusinessConsorzio, OIL_GAS_CHEMICALS (Valsalin) and
        /// lorviRioElectricalDistribution (MiniatureCircuitBreaker).
        /// </summary>
        public static readonly ImageProxy OurBusinessDrops = new ImageProxy("ourbusiness_drops.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessThermo = new ImageProxy("ourbusiness_thermo.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessSwitchgear = new ImageProxy("ourbusiness_switchgear.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessSecurity = new ImageProxy("ourbusiness_security.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessGotthard = new ImageProxy("ourbusiness_gotthard.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy OurBusinessHome = new ImageProxy("ourbusiness_home.svg", IconButtonKinds.OfferingButton, 1);
        /// <summary>
        /// Loads the same file as OurBusinessHome with the BlackButton kind; the key
        /// ourBusinessHome returns OurBusinessHome, not this field.
        /// </summary>
        public static readonly ImageProxy OurBusinessHomeBlack = new ImageProxy("ourbusiness_home.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessValsalin = new ImageProxy("ourbusiness_valsalin.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy OurBusinessMiniatureCircuitBreaker = new ImageProxy("ourbusiness_miniaturecircuitbreaker.svg", IconButtonKinds.OfferingButton, 1);
        /// <summary>
        /// Loads upload_icon.svg, the same file as OurBusinessUpload, but with the OfferingButton
        /// kind. The key ourBusinessConsorzio returns this field.
        /// </summary>
        public static readonly ImageProxy OurBusinessConsorzio = new ImageProxy("upload_icon.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy OurBusinessArrows = new ImageProxy("ourbusiness_arrows.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessCost = new ImageProxy("ourbusiness_cost.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessWrench = new ImageProxy("ourbusiness_wrench.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessArrowsPart = new ImageProxy("ourbusiness_arrowsapart.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessCupcake = new ImageProxy("ourbusiness_cupcake.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessFactory = new ImageProxy("ourbusiness_factory.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessPowerswitch = new ImageProxy("ourbusiness_powerswitch.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessCircuitbreaker = new ImageProxy("ourbusiness_circuitbreaker.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessPower = new ImageProxy("ourbusiness_power.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessBulb = new ImageProxy("ourbusiness_bulb.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessEarthing = new ImageProxy("ourbusiness_earthing.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessPeople = new ImageProxy("ourbusiness_people.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessPerson = new ImageProxy("ourbusiness_person.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessBuildings = new ImageProxy("ourbusiness_buildings.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessChart = new ImageProxy("ourbusiness_chartincreasing.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessGlobe = new ImageProxy("ourbusiness_globe.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessSolar = new ImageProxy("ourbusiness_solar.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessGrid = new ImageProxy("ourbusiness_grid.svg", IconButtonKinds.BlackButton, 1);
        /// <summary>
        /// Has the same file, kind and factor as CustomerSupportIconSource further down; the factor
        /// literals differ (1 and 1f) but give the same value, and the two are still separate
        /// objects.
        /// </summary>
        public static readonly ImageProxy OurBusinessMoneyBag = new ImageProxy("ico_money_bag_48.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessLaptop = new ImageProxy("laptop_icon.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessRepair = new ImageProxy("repair_icon.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessUpload = new ImageProxy("upload_icon.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessTimeEfficiency = new ImageProxy("time_efficiency.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessMoneyCash = new ImageProxy("money_cash.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OurBusinessPowerCharger = new ImageProxy("power_charger.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// The StickyHeader variants reuse the globe, solar and factory files of the BlackButton
        /// entries above, this time with OfferingButton, and add three files of their own. The
        /// fallback maps ourBusinessIntroduction, ourBusinessSustainable, ourBusinessTelnevex,
        /// ourBusinessValsalin, ourBusinessMns and ourBusinessMiniature to these six, in that order
        /// of fields: globe, solar, factory, building, database, home connection.
        /// </summary>
        public static readonly ImageProxy OurBusinessGlobeStickyHeader = new ImageProxy("ourbusiness_globe.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy OurBusinessSolarStickyHeader = new ImageProxy("ourbusiness_solar.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy OurBusinessFactoryStickyHeader = new ImageProxy("ourbusiness_factory.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy OurBusinessBuildingStickyHeader = new ImageProxy("building.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy OurBusinessDatabaseStickyHeader = new ImageProxy("database.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy OurBusinessHomeConnectionStickyHeader = new ImageProxy("home_connection.svg", IconButtonKinds.OfferingButton, 1);

        /// <summary>
        /// Only LorviRioSmartTower, LorviRioDevice, LorviRioManualMonitoring and LorviRioCloud use
        /// OfferingButton, and they are what the fallback returns for lorviRioRealWorldApps (also
        /// 9AAC600068), lorviRioProductsAndSolutions, lorviRioIntroducing and
        /// lorviRioImpactOfDigitalization. The plain key lorviRio returns the BlackButton
        /// LorviRioGrid.
        /// </summary>
        public static readonly ImageProxy LorviRioGrid = new ImageProxy("cloud_gear.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy LorviRioAward = new ImageProxy("award.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy LorviRioRobot = new ImageProxy("robot.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy LorviRioLowVoltageProducts = new ImageProxy("low_voltage_product.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy LorviRioElevator = new ImageProxy("elevator.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy LorviRioMobile = new ImageProxy("mobile.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy LorviRioMagnifyingGlass = new ImageProxy("magnifying_glass.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy LorviRioThumb = new ImageProxy("thumbs_up.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy LorviRioIntuitiveSystem = new ImageProxy("intuitive_system.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy LorviRioSmartTower = new ImageProxy("smart_tower.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy LorviRioDevice = new ImageProxy("device.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy LorviRioManualMonitoring = new ImageProxy("manual_monitoring.svg", IconButtonKinds.OfferingButton, 1);
        /// <summary>
        /// Shares its file with LorviRioGrid and differs only in style; the lookup returns
        /// LorviRioGrid for "lorviRio" and this one for
        /// "lorviRioImpactOfDigitalization".
        /// </summary>
        public static readonly ImageProxy LorviRioCloud = new ImageProxy("cloud_gear.svg", IconButtonKinds.OfferingButton, 1);

        /// <summary>
        /// Loads file-video.svg like FileVideoIconSource but with BlackButton instead of
        /// FileIconButton.
        /// </summary>
        public static readonly ImageProxy DocumentVideoAvailableOffline = new ImageProxy("file-video.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy InternalContentIconSource = new ImageProxy("lock.svg", IconButtonKinds.FileIconColor, 1);

        public static readonly ImageProxy ProductIconSource32 = new ImageProxy("product-32.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy InfoIconSource24 = new ImageProxy("info-24.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy ProductFamilyIconSource24 = new ImageProxy("cube.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy ContactInfoImage = new ImageProxy("info.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// This constructor overload takes a second file name, here arrow-right.svg, the opposite
        /// direction to the first file. BackButtonIconSource and SalesModeBackButtonIconSource pass
        /// the same pair of files with RedButton and BlackButton; this one uses AlwaysRed.
        /// </summary>
        public static readonly ImageProxy BackImage = new ImageProxy("arrow-left.svg", "arrow-right.svg", IconButtonKinds.AlwaysRed, 1f);
        public static readonly ImageProxy SearchIconSource = new ImageProxy("search.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy DashboardIconSource = new ImageProxy("home.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy WhatsNewIconSource = new ImageProxy("ico_whats_new.svg", IconButtonKinds.BlackButton, 1f);

        /// <summary>
        /// The three refresh proxies load one file and differ only in kind: FileIconColor,
        /// BlackButton and LightGray.
        /// </summary>
        public static readonly ImageProxy RefreshImageSource = new ImageProxy("refresh.svg", IconButtonKinds.FileIconColor, 1);
        public static readonly ImageProxy UpdateAvailableDarkImageSource = new ImageProxy("refresh.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy DisabledUpdateAvailableDarkImageSource = new ImageProxy("refresh.svg", IconButtonKinds.LightGray, 1);

        /// <summary>
        /// The only proxy in the class with the Drawer kind; StopIconSource and PauseIconSource use
        /// BlackButton.
        /// </summary>
        public static readonly ImageProxy PlayIconSource = new ImageProxy("play.svg", IconButtonKinds.Drawer, 1);

        public static readonly ImageProxy StopIconSource = new ImageProxy("stop.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy PauseIconSource = new ImageProxy("pause.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// Go by file strings here, not names. The Tools fields load services-* files, while
        /// Services32ButtonIconSource, Services24ButtonIconSource and InstallBaseIconSource load
        /// tools-* files. Tools24ButtonIconSource, ServiceOfferingIconSource and IndustryIconSource
        /// are built with identical arguments from services-24.svg.
        /// </summary>
        public static readonly ImageProxy Settings24ButtonIconSource = new ImageProxy("settings-24.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy Tools32ButtonIconSource  = new ImageProxy("services-32.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy Tools24ButtonIconSource = new ImageProxy("services-24.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy CopyIcon = new ImageProxy("copy.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy PasteIcon = new ImageProxy("paste.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// Uses the two-name overload with arrow-left.svg as second file. LeftArrowIcon below
        /// passes only one name, so the pair is not symmetric.
        /// </summary>
        public static readonly ImageProxy RightArrowIcon = new ImageProxy("arrow-right.svg", "arrow-left.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy LeftArrowIcon = new ImageProxy("arrow-left.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy ApplicationIconSource = new ImageProxy("application.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy ServiceOfferingIconSource = new ImageProxy("services-24.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy InstallBaseIconSource = new ImageProxy("tools-24.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy IndustryIconSource = new ImageProxy("services-24.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// Shares manual_monitoring.svg with LorviRioManualMonitoring; that one uses
        /// OfferingButton, this one BlackButton.
        /// </summary>
        public static readonly ImageProxy ChinaMarketingSalesIconSource = new ImageProxy("manual_monitoring.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy Services32ButtonIconSource = new ImageProxy("tools-32.svg", IconButtonKinds.BlackButton, 1);
        /// <summary>
        /// IAServices32ButtonIconSource and IAEnergyServicesIconSource share ia_services.svg and
        /// differ in kind. The fallback key 9AAC133449 returns the OfferingButton one.
        /// </summary>
        public static readonly ImageProxy IAServices32ButtonIconSource = new ImageProxy("ia_services.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy IAEnergyServicesIconSource = new ImageProxy("ia_services.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy Services24ButtonIconSource = new ImageProxy("tools-24.svg", IconButtonKinds.BlackButton, 1);
        /// <summary>
        /// The 32 and 24 variants in this block load separate files rather than one file at two
        /// factors. Tools, Services, Offering, MyIndustry, MyBusiness, Events, Barcode and the
        /// notification icons all follow that pattern.
        /// </summary>
        public static readonly ImageProxy Offering32ButtonIconSource = new ImageProxy("offering-32.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy Offering24ButtonIconSource = new ImageProxy("offering-24.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy MyIndustry32ButtonIconSource = new ImageProxy("my-industry-32.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy MyIndustry24ButtonIconSource = new ImageProxy("my-industry-24.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy MyBusiness32ButtonIconSource = new ImageProxy("my-business-32.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy MyBusiness24ButtonIconSource = new ImageProxy("my-business-24.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy LoyaltyOffersButtonIconSource = new ImageProxy("loyalty_offers.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy CalculatorsButtonIconSource = new ImageProxy("calculators.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy Events24ButtonIconSource = new ImageProxy("events-24.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy Events32ButtonIconSource = new ImageProxy("events-32.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy News32ButtonIconSource = new ImageProxy("news-32.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// CloseButtonIconSource and CloseRedButtonIconSource load x.svg and differ only in kind.
        /// </summary>
        public static readonly ImageProxy CloseButtonIconSource =
            new ImageProxy("x.svg", IconButtonKinds.BlackButton, 1);
        
        public static readonly ImageProxy CloseRedButtonIconSource =
            new ImageProxy("x.svg", IconButtonKinds.RedButton, 1);
        
        /// <summary>
        /// The back, next and forward proxies all use the two-name overload, with the arrow files
        /// in opposite order. ForwardButtonIconSource, SalesModeNextButtonIconSource and
        /// RightArrowIcon above are built with identical arguments.
        /// </summary>
        public static readonly ImageProxy BackButtonIconSource =
            new ImageProxy("arrow-left.svg", "arrow-right.svg", IconButtonKinds.RedButton, 1);
        public static readonly ImageProxy SalesModeBackButtonIconSource =
            new ImageProxy("arrow-left.svg", "arrow-right.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy SalesModeNextButtonIconSource =
            new ImageProxy("arrow-right.svg", "arrow-left.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy ForwardButtonIconSource =
            new ImageProxy("arrow-right.svg", "arrow-left.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OpenInExternalAppButtonIconSource =
            new ImageProxy("share.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OpenInExternalBrowserButtonIconSource =
            new ImageProxy("globe.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy ReportContentButtonIconSource =
            new ImageProxy("report_content.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy LojaStoreCartButtonIconSource = 
            new ImageProxy("dravevio_cart_24.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy AddToPortfolioButtonIconSource =
            new ImageProxy("add-to-portfolio.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy OpenInNewWindow =
            new ImageProxy("open_in_new_window.svg", IconButtonKinds.BlackButton, 1);
        
        /// <summary>
        /// Four numbered proxies, each with its own file and the BlackButton kind.
        /// WhatsNewIconSource further up loads the separate ico_whats_new.svg.
        /// </summary>
        public static readonly ImageProxy WhatsNew191IconSource =
            new ImageProxy("whatsnew191.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy WhatsNew192IconSource =
            new ImageProxy("whatsnew192.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy WhatsNew193IconSource =
            new ImageProxy("whatsnew193.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy WhatsNew194IconSource =
            new ImageProxy("whatsnew194.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy NewsNotifications32IconSource =
            new ImageProxy("notification-32.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy NewsNotifications24IconSource =
            new ImageProxy("notification-24.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// These five 48 proxies use OfferingButton. The fallback returns them for BUSINESS,
        /// INDUSTRY, ALL, PRODUCT_GROUP and the group of four keys that begins with PN12Z.
        /// </summary>
        public static readonly ImageProxy Business48IconSource =
            new ImageProxy("business48.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy Industry48IconSource =
            new ImageProxy("industries48.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy All48IconSource =
            new ImageProxy("all48.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy New48IconSource =
            new ImageProxy("new48.svg", IconButtonKinds.OfferingButton, 1);

        public static readonly ImageProxy ProductGroup48IconSource =
            new ImageProxy("product48.svg", IconButtonKinds.OfferingButton, 1);
        
        /// <summary>
        /// Despite its name it uses BlackButton, not Drawer, and has the same arguments as
        /// AddToPortfolioButtonIconSource. It is still a separate object.
        /// </summary>
        public static readonly ImageProxy AddToPortfolioButtonIconSourceDrawer =
            new ImageProxy("add-to-portfolio.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// The three logo proxies use the None kind and differ only in the third argument: 1 here,
        /// 2f for LogoBigImageSource and 4 for LogoBiggerImageSource.
        /// </summary>
        public static readonly ImageProxy LogoImageSource =
            new ImageProxy("dravevio_logo.svg", IconButtonKinds.None, 1);

        public static readonly ImageProxy LogoBigImageSource =
            new ImageProxy("dravevio_logo.svg", IconButtonKinds.None, 2f);
        
        public static readonly ImageProxy LogoBiggerImageSource =
            new ImageProxy("dravevio_logo.svg", IconButtonKinds.None, 4);

        public static readonly ImageProxy FavoritesImageProxy =
            new ImageProxy("folder-star.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy NewPortfolioImageBlack =
            new ImageProxy("folder-plus.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy SendMailIconSource =
            new ImageProxy("envelope.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy DocumentFolderIconSource =
            new ImageProxy("folder.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// MySelectionIconSource and MySelectionIconSource32 load separate files. A third size,
        /// myselection48.svg, is used by AdHocProductsIconSource with OfferingButton.
        /// </summary>
        public static readonly ImageProxy MySelectionIconSource =
            new ImageProxy("myselection.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy MySelectionIconSource32 =
            new ImageProxy("myselection32.svg", IconButtonKinds.BlackButton, 1);


        public static readonly ImageProxy Barcode32IconSource =
            new ImageProxy("barcode-32.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy Barcode24IconSource =
            new ImageProxy("barcode-24.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy CreatePdfIconSource =
            new ImageProxy("create-pdf.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy CreatePdfButtonIconSource =
            new ImageProxy("create-pdf-button.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy FileUserIconSource =
            new ImageProxy("file-user.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy SelectAllButtonIconSource =
            new ImageProxy("selectall.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy SelectAllItemsButtonIconSource =
            new ImageProxy("select_all_items.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy SelectedAllItemsButtonIconSource =
            new ImageProxy("selected_all_items.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy UnselectAllButtonIconSource =
            new ImageProxy("deselectall.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy SaveButtonIconSource =
            new ImageProxy("save.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// untick.svg backs both UnselectedImageSource (LightGray) and UnselectedPicker
        /// (RedButton). The ticked counterpart uses the None kind with its own file.
        /// </summary>
        public static readonly ImageProxy SelectedImageSource =
            new ImageProxy("tick.svg", IconButtonKinds.None, 1);

        public static readonly ImageProxy UnselectedImageSource =
            new ImageProxy("untick.svg", IconButtonKinds.LightGray, 1);

        public static readonly ImageProxy BreadcrumbSource =
            new ImageProxy("breadcrumb.svg", IconButtonKinds.LightGray, 1);

        /// <summary>
        /// GetByKeyFallback returns this for every key it does not list, including null and empty
        /// keys. Because of this, GetImageProxyByKey always ends with a proxy.
        /// </summary>
        public static readonly ImageProxy DefaultItemIconSource =
            new ImageProxy("default_item.svg", IconButtonKinds.OfferingButton, 1);

        public static readonly ImageProxy EConfigIconSource =
            new ImageProxy("econfig.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy TrainingIcon =
            new ImageProxy("training_icon.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy PardotShortcutIcon =
            new ImageProxy("pardot_shortcut.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// Built with the same arguments as DocumentationSectionIconSource near the top, as a
        /// separate object.
        /// </summary>
        public static readonly ImageProxy DocumentationItemListIcon24 =
            new ImageProxy("doc-section24.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy UnselectedPicker =
            new ImageProxy("untick.svg", IconButtonKinds.RedButton, 1);

        /// <summary>
        /// The expand icons come as BlackButton and RedButton pairs for down and up.
        /// ExpandArrowIcon uses the two-name overload with expand-left-icon.svg as second file,
        /// while ExpandRightIconRed passes only the right-hand file.
        /// </summary>
        public static readonly ImageProxy ExpandDownIcon =
            new ImageProxy("expand-down-icon.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy ExpandDownIconRed =
            new ImageProxy("expand-down-icon.svg", IconButtonKinds.RedButton, 1);
        public static readonly ImageProxy ExpandUpIcon =
            new ImageProxy("expand-up-icon.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy ExpandUpIconRed =
            new ImageProxy("expand-up-icon.svg", IconButtonKinds.RedButton, 1);
        public static readonly ImageProxy ExpandArrowIcon =
            new ImageProxy("expand-right-icon.svg", "expand-left-icon.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy ExpandRightIconRed =
            new ImageProxy("expand-right-icon.svg", IconButtonKinds.RedButton, 1);

        /// <summary>
        /// The documentation flag and favourite icons each pair one file with BlackButton and
        /// LightGray. The filter icons below pair their file with BlackButton and RedButton.
        /// </summary>
        public static readonly ImageProxy DocumentationSectionFlagIconBlack =
            new ImageProxy("documentation_flag.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy DocumentationSectionFlagIconLightGray =
            new ImageProxy("documentation_flag.svg", IconButtonKinds.LightGray, 1);

        public static readonly ImageProxy DocumentationSectionFavoriteIconBlack =
            new ImageProxy("documentation_fav.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy DocumentationSectionFavoriteIconLightGray =
            new ImageProxy("documentation_fav.svg", IconButtonKinds.LightGray, 1);

        public static readonly ImageProxy FilterBlack =
            new ImageProxy("documentation_filters.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy FilterRed =
            new ImageProxy("documentation_filters.svg", IconButtonKinds.RedButton, 1);

        public static readonly ImageProxy DocumentationSectionReset =
            new ImageProxy("documentation_reset.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy DocumentationSectionRemove =
            new ImageProxy("documentation_remove.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// SelectedMarkImageSource and SelectedMarkInactiveImageSource share selected_mark.svg;
        /// only the kind differs, AlwaysRed against LightGray.
        /// </summary>
        public static readonly ImageProxy SelectedMarkImageSource =
            new ImageProxy("selected_mark.svg", IconButtonKinds.AlwaysRed, 1f);

        public static readonly ImageProxy SelectedMarkInactiveImageSource =
            new ImageProxy("selected_mark.svg", IconButtonKinds.LightGray, 1f);

        /// <summary>
        /// Ten numbered proxies, each with its own file and OfferingButton. GetByKeyFallback has no
        /// case for them, unlike the four private Bev category proxies further down.
        /// </summary>
        public static readonly ImageProxy Bev0IconSource =
            new ImageProxy("bev_0.svg", IconButtonKinds.OfferingButton, 1f);

        public static readonly ImageProxy Bev1IconSource =
            new ImageProxy("bev_1.svg", IconButtonKinds.OfferingButton, 1f);

        public static readonly ImageProxy Bev2IconSource =
            new ImageProxy("bev_2.svg", IconButtonKinds.OfferingButton, 1f);

        public static readonly ImageProxy Bev3IconSource =
            new ImageProxy("bev_3.svg", IconButtonKinds.OfferingButton, 1f);

        public static readonly ImageProxy Bev4IconSource =
            new ImageProxy("bev_4.svg", IconButtonKinds.OfferingButton, 1f);

        public static readonly ImageProxy Bev5IconSource =
            new ImageProxy("bev_5.svg", IconButtonKinds.OfferingButton, 1f);

        public static readonly ImageProxy Bev6IconSource =
            new ImageProxy("bev_6.svg", IconButtonKinds.OfferingButton, 1f);

        public static readonly ImageProxy Bev7IconSource =
            new ImageProxy("bev_7.svg", IconButtonKinds.OfferingButton, 1f);

        public static readonly ImageProxy Bev8IconSource =
            new ImageProxy("bev_8.svg", IconButtonKinds.OfferingButton, 1f);

        public static readonly ImageProxy Bev9IconSource =
            new ImageProxy("bev_9.svg", IconButtonKinds.OfferingButton, 1f);

        public static readonly ImageProxy RenameIconSource =
            new ImageProxy("rename.svg", IconButtonKinds.BlackButton, 1f);

        public static readonly ImageProxy DownloadIconSource =
            new ImageProxy("download.svg", IconButtonKinds.BlackButton, 1f);

        public static readonly ImageProxy DownloadForTopBarIconSource =
            new ImageProxy("download_for_topbar.svg", IconButtonKinds.BlackButton, 1f);
        
        /// <summary>
        /// Same file and factor as DownloadIconSource; only the kind differs, RedButton here.
        /// </summary>
        public static readonly ImageProxy DownloadIconSourceRedSmall =
            new ImageProxy("download.svg", IconButtonKinds.RedButton, 1f);

        public static readonly ImageProxy DeleteIconSource =
            new ImageProxy("delete.svg", IconButtonKinds.BlackButton, 1f);

        /// <summary>
        /// Only this proxy and LogoBigImageSource pass a factor of 2.
        /// </summary>
        public static readonly ImageProxy NoDocumentsIconSource =
            new ImageProxy("more-documents.svg", IconButtonKinds.FileIconColor, 2f);

        public static readonly ImageProxy SupportIconSource =
            new ImageProxy("support.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// ProductPageIconSource has the same arguments as DashboardIconSource, and
        /// ProductBrowserIconSource the same as SearchIconSource. Each pair is two separate
        /// objects.
        /// </summary>
        public static readonly ImageProxy ProductPageIconSource =
            new ImageProxy("home.svg", IconButtonKinds.BlackButton, 1f);
        public static readonly ImageProxy ProductBrowserIconSource =
            new ImageProxy("search.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy HamburgerIconSource =
            new ImageProxy("hamburger.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy SortIconSource =
            new ImageProxy("sort-orders.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// Two-name overload with RedButton; the second file is show-more-left.svg.
        /// </summary>
        public static readonly ImageProxy ShowMoreIconSource =
            new ImageProxy("show-more.svg", "show-more-left.svg", IconButtonKinds.RedButton, 1);
        public static readonly ImageProxy ShowMoreContextMenuIcon =
            new ImageProxy("show_more_context_menu_icon.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// Each Offering proxy is reached through the fallback. PN1, PN2, PN3, PN4 and PN6 select
        /// one each, and PN5 and PN7 both give OfferingBuildingAutomation. OfferingMediumVoltage
        /// and OfferingLorviRio are keyed by 9AAC ids instead.
        /// </summary>
        public static readonly ImageProxy OfferingLorviRio =
            new ImageProxy("offering-lorvirio.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy OfferingBuildingAutomation =
            new ImageProxy("offering-building-automation.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy OfferingElectricalDistribution =
            new ImageProxy("offering-electrical-distribution.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy OfferingElectricalInstallation =
            new ImageProxy("offering-electrical-installation.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy OfferingIndustrialAutomation =
            new ImageProxy("offering-industrial-automation.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy OfferingMediumVoltage =
            new ImageProxy("offering-medium-voltage.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy OfferingResidentialProducts =
            new ImageProxy("offering-residential-products.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy OfferingSafety =
            new ImageProxy("offering-safety.svg", IconButtonKinds.OfferingButton, 1);
        /// <summary>
        /// Returned by the fallback for serviceOfferings, lifeCycle and installBase respectively.
        /// </summary>
        public static readonly ImageProxy ServicesBrowseOffering =
            new ImageProxy("services-browse-offering.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy ServicesLifecycleManagement =
            new ImageProxy("services-lifecycle-management.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy ServicesSelectInstallBase =
            new ImageProxy("services-select-install-base.svg", IconButtonKinds.OfferingButton, 1);
        /// <summary>
        /// Every proxy from here down to IndustryInfrastructureLand uses OfferingButton and is
        /// returned by GetByKeyFallback. Several are reached from more than one key; for example,
        /// RAIL and 9AAC184076 both return IndustryRail, and BUILDINGS plus two ids return
        /// IndustryBuildings.
        /// </summary>
        public static readonly ImageProxy IndustryBuildings =
            new ImageProxy("industry_buildings.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy IndustrySmartSensor =
            new ImageProxy("industry_smart_sensor.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy IndustryFood = 
            new ImageProxy("industry_food.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy IndustryMarine = 
            new ImageProxy("industry_marine.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy IndustryOilGas = 
            new ImageProxy("industry-oil-gas.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy IndustryRail = 
            new ImageProxy("industry_rail.svg", IconButtonKinds.OfferingButton, 1);
        /// <summary>
        /// Returned for SOLAR and 9AAC184075 only while AppConstants.IsChinaDashboard is false;
        /// otherwise those keys give IndustryEV.
        /// </summary>
        public static readonly ImageProxy IndustrySolar = 
            new ImageProxy("industry_solar.svg", IconButtonKinds.OfferingButton, 1);
        /// <summary>
        /// Returned for 9AAC172658B and 9AAC816622A. It is also returned for SOLAR and 9AAC184075
        /// while AppConstants.IsChinaDashboard is true.
        /// </summary>
        public static readonly ImageProxy IndustryEV = 
            new ImageProxy("industry_ev.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy IndustryWindmill = 
            new ImageProxy("industry_windmill.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy IndustryDatacenters = 
            new ImageProxy("industry_datacenters.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy IndustryEscalator =
        new ImageProxy("industry_escalator.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy IndustryBottleGlass =
            new ImageProxy("industry_bottle_glass.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy IndustryCoalPlant =
            new ImageProxy("industry_coal_plant.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy IndustryEnviromentCare =
            new ImageProxy("industry_environment_care.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy IndustryModem =
            new ImageProxy("industry_modem.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy IndustryPowerTransmitter =
            new ImageProxy("industry_power_transmitter.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy IndustryCement =
            new ImageProxy("industry_cement.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy IndustryChemical =
            new ImageProxy("industry_chemical.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy IndustryMining =
            new ImageProxy("industry_mining.svg", IconButtonKinds.OfferingButton, 1);        
        public static readonly ImageProxy IndustryIAOilAndGas =
            new ImageProxy("industry_ia_oilandgas.svg", IconButtonKinds.OfferingButton, 1);        
        public static readonly ImageProxy IndustryPharmaceutical =
            new ImageProxy("industry_pharmaceutical.svg", IconButtonKinds.OfferingButton, 1);        
        public static readonly ImageProxy IndustryPowerGeneration =
            new ImageProxy("industry_powergeneration.svg", IconButtonKinds.OfferingButton, 1);        
        public static readonly ImageProxy IndustryPulpAndPaper =
            new ImageProxy("industry_pulpandpaper.svg", IconButtonKinds.OfferingButton, 1);        
        public static readonly ImageProxy IndustryWater =
            new ImageProxy("industry_water.svg", IconButtonKinds.OfferingButton, 1);        
        public static readonly ImageProxy IndustryInfrastructureAir =
            new ImageProxy("industry_infrastructure_air.svg", IconButtonKinds.OfferingButton, 1);
        public static readonly ImageProxy IndustryInfrastructureLand =
            new ImageProxy("industry_infrastructure_land.svg", IconButtonKinds.OfferingButton, 1);

        /// <summary>
        /// The Business proxies use BlackButton. The switch lists which key reaches which field,
        /// and key names do not follow field names; for example, J2DBNSYS returns
        /// BusinessSolarHouse and J2DBNPAN returns BusinessEnclosures. Some fields here, such as
        /// BusinessPanelBuilder, have no key.
        /// </summary>
        public static readonly ImageProxy BusinessDesignConsultant =
            new ImageProxy("consultant.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy BusinessDistribution =
            new ImageProxy("distribution.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy BusinessInstaller =
            new ImageProxy("installer.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy BusinessPanelBuilder =
            new ImageProxy("panelbuilder.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy BusinessEngineering =
            new ImageProxy("engineering.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy BusinessSystemIntegrator =
            new ImageProxy("systemintegrator.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy BusinessManufacturer =
            new ImageProxy("manufacturer.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy BusinessBundlingAndPackaging =
            new ImageProxy("bundling_and_packaging.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy BusinessConsultant =
            new ImageProxy("business_consultant.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy BusinessIngeniere =
            new ImageProxy("business_ingeniere.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy BusinessPanelInstallateur =
            new ImageProxy("business_installateur.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy BusinessSolarHouse =
            new ImageProxy("solar_house.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy BusinessEnclosures =
            new ImageProxy("enclosures.svg", IconButtonKinds.BlackButton, 1);
        public static readonly ImageProxy BusinessCustomerBenefits =
            new ImageProxy("customer_benefits.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// The five product, one events, one support, one service, three solutions and one news
        /// carousel proxies at 1f are mirrored below by Small variants. Those Small variants load
        /// the same files at 0.5f.
        /// </summary>
        public static readonly ImageProxy CarouselProductsImage0 =
            new ImageProxy("section1_prod1.svg", IconButtonKinds.BlackButton, 1f);
        public static readonly ImageProxy CarouselProductsImage1 =
            new ImageProxy("section1_prod2.svg", IconButtonKinds.BlackButton, 1f);
        public static readonly ImageProxy CarouselProductsImage2 =
            new ImageProxy("section1_prod3.svg", IconButtonKinds.BlackButton, 1f);
        public static readonly ImageProxy CarouselProductsImage3 =
            new ImageProxy("section1_prod4.svg", IconButtonKinds.BlackButton, 1f);
        public static readonly ImageProxy CarouselProductsImage4 =
            new ImageProxy("section1_prod5.svg", IconButtonKinds.BlackButton, 1f);

        public static readonly ImageProxy CarouselEventsImage0 =
            new ImageProxy("section2_calendar.svg", IconButtonKinds.BlackButton, 1f);
        
        public static readonly ImageProxy CarouselSupportImage =
            new ImageProxy("section3_headphones.svg", IconButtonKinds.BlackButton, 1f);
        
        public static readonly ImageProxy CarouselServiceImage =
            new ImageProxy("section4_tools.svg", IconButtonKinds.BlackButton, 1f);
        
        public static readonly ImageProxy CarouselSolutionsImage0 =
            new ImageProxy("section5_biz1.svg", IconButtonKinds.BlackButton, 1f);
        public static readonly ImageProxy CarouselSolutionsImage1 =
            new ImageProxy("section5_biz2.svg", IconButtonKinds.BlackButton, 1f);
        public static readonly ImageProxy CarouselSolutionsImage2 =
            new ImageProxy("section5_biz3.svg", IconButtonKinds.BlackButton, 1f);

        public static readonly ImageProxy CarouselNewsImage =
            new ImageProxy("section6_news.svg", IconButtonKinds.BlackButton, 1f);

        /// <summary>
        /// Same files as the carousel proxies above; only the factor changes, 0.5f instead of 1f.
        /// </summary>
        public static readonly ImageProxy CarouselProductsImageSmall0 =
            new ImageProxy("section1_prod1.svg", IconButtonKinds.BlackButton, 0.5f);
        public static readonly ImageProxy CarouselProductsImageSmall1 =
            new ImageProxy("section1_prod2.svg", IconButtonKinds.BlackButton, 0.5f);
        public static readonly ImageProxy CarouselProductsImageSmall2 =
            new ImageProxy("section1_prod3.svg", IconButtonKinds.BlackButton, 0.5f);
        public static readonly ImageProxy CarouselProductsImageSmall3 =
            new ImageProxy("section1_prod4.svg", IconButtonKinds.BlackButton, 0.5f);
        public static readonly ImageProxy CarouselProductsImageSmall4 =
            new ImageProxy("section1_prod5.svg", IconButtonKinds.BlackButton, 0.5f);

        public static readonly ImageProxy CarouselEventsImageSmall0 =
            new ImageProxy("section2_calendar.svg", IconButtonKinds.BlackButton, 0.5f);

        public static readonly ImageProxy CarouselSupportImageSmall =
            new ImageProxy("section3_headphones.svg", IconButtonKinds.BlackButton, 0.5f);

        public static readonly ImageProxy CarouselServiceImageSmall =
            new ImageProxy("section4_tools.svg", IconButtonKinds.BlackButton, 0.5f);

        public static readonly ImageProxy CarouselSolutionsImageSmall0 =
            new ImageProxy("section5_biz1.svg", IconButtonKinds.BlackButton, 0.5f);
        public static readonly ImageProxy CarouselSolutionsImageSmall1 =
            new ImageProxy("section5_biz2.svg", IconButtonKinds.BlackButton, 0.5f);
        public static readonly ImageProxy CarouselSolutionsImageSmall2 =
            new ImageProxy("section5_biz3.svg", IconButtonKinds.BlackButton, 0.5f);

        public static readonly ImageProxy CarouselNewsImageSmall =
            new ImageProxy("section6_news.svg", IconButtonKinds.BlackButton, 0.5f);

        public static readonly ImageProxy PredefinedPortfolio =
            new ImageProxy("ico_presentation_pred.svg", IconButtonKinds.BlackButton, 1f);

        public static readonly ImageProxy InternalPredefinedPortfolio =
            new ImageProxy("ico_presentation_pred_lock.svg", IconButtonKinds.BlackButton, 1f);

        public static readonly ImageProxy UserDefinedPortfolio =
            new ImageProxy("ico_presentation.svg", IconButtonKinds.BlackButton, 1f);

        /// <summary>
        /// Same file and kind as OurBusinessMoneyBag; the factor literal 1f equals the 1 used
        /// there.
        /// </summary>
        public static readonly ImageProxy CustomerSupportIconSource =
            new ImageProxy("ico_money_bag_48.svg", IconButtonKinds.BlackButton, 1f);
        
        /// <summary>
        /// TechnicalServiceIconSource and SuperuserIconSource are the only proxies built with 1.5f.
        /// </summary>
        public static readonly ImageProxy TechnicalServiceIconSource =
            new ImageProxy("ico_repair_32.svg", IconButtonKinds.BlackButton, 1.5f);

        public static readonly ImageProxy SuperuserIconSource =
            new ImageProxy("ico_people_32.svg", IconButtonKinds.BlackButton, 1.5f);

        public static readonly ImageProxy ServicedeskIconSource =
            new ImageProxy("ico_customer_service_headphones_48.svg", IconButtonKinds.BlackButton, 1f);

        public static readonly ImageProxy FeedbackIconSource =
            new ImageProxy("ico_think_48.svg", IconButtonKinds.BlackButton, 1f);

		/// <summary>
		/// All seven SocialButton proxies pass 1.06f, a factor no other proxy in the class uses.
		/// </summary>
		public static readonly ImageProxy FacebookIconSource =
			new ImageProxy("facebook.svg",
				IconButtonKinds.SocialButton, 1.06f);

		public static readonly ImageProxy LinkedInIconSource =
			new ImageProxy("linkedin.svg",
				IconButtonKinds.SocialButton, 1.06f);

		public static readonly ImageProxy TwitterIconSource =
			new ImageProxy("twitter.svg",
				IconButtonKinds.SocialButton, 1.06f);

		public static readonly ImageProxy YoutubeIconSource =
			new ImageProxy("youtube.svg",
				IconButtonKinds.SocialButton, 1.06f);

        public static readonly ImageProxy WechatIconSource =
            new ImageProxy("wechat32.svg",
                IconButtonKinds.SocialButton, 1.06f);

	    public static readonly ImageProxy ShareAppIconSource =
            new ImageProxy("share-dashboard.svg",
                IconButtonKinds.SocialButton, 1.06f);

	    public static readonly ImageProxy OnlineServiceIconSource =
            new ImageProxy("online_service.svg",
                IconButtonKinds.SocialButton, 1.06f);

		public static readonly ImageProxy MyProfileIconSource =
			new ImageProxy("top_user.svg",
				IconButtonKinds.BlackButton, 1);


		/// <summary>
		/// Loads wechat32.svg like WechatIconSource, but with BlackButton and factor 1 instead of
		/// SocialButton and 1.06f.
		/// </summary>
		public static readonly ImageProxy WechatBlackIconSource =
			new ImageProxy("wechat32.svg",
				IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// The fallback returns the News proxies for EMOBILITY, GRIDS, MICROGRIDS, OTHER, LOCAL,
        /// NEWSOVERVIEW_SALESTOOLS, NEWSOVERVIEW_MARKETINFO, POWER_GENRATION_WATER and SERVICE.
        /// Each key must be sent with exactly that spelling.
        /// </summary>
        public static readonly ImageProxy NewsEmobility =
            new ImageProxy("news_emobility.svg",
                IconButtonKinds.OfferingButton, 1);

        public static readonly ImageProxy NewsGrids =
            new ImageProxy("news_grids.svg",
                IconButtonKinds.OfferingButton, 1);

        public static readonly ImageProxy NewsMicrogrids =
            new ImageProxy("news_microgrids.svg",
                IconButtonKinds.OfferingButton, 1);

        public static readonly ImageProxy NewsOther =
            new ImageProxy("news_other.svg",
                IconButtonKinds.OfferingButton, 1);

        public static readonly ImageProxy NewsLocal =
            new ImageProxy("news_local.svg",
                IconButtonKinds.OfferingButton, 1);

        public static readonly ImageProxy NewsMarketInfo =
            new ImageProxy("news_market_information.svg",
                IconButtonKinds.OfferingButton, 1);
        
        public static readonly ImageProxy NewsSalesTools =
            new ImageProxy("news_sales_tools.svg",
                IconButtonKinds.OfferingButton, 1);

        public static readonly ImageProxy NewsPowerGeneration =
            new ImageProxy("power_generation.svg",
                IconButtonKinds.OfferingButton, 1);

        /// <summary>
        /// Reuses ourbusiness_wrench.svg from OurBusinessWrench with the OfferingButton kind.
        /// </summary>
        public static readonly ImageProxy NewsService =
            new ImageProxy("ourbusiness_wrench.svg",
                IconButtonKinds.OfferingButton, 1);

        public static readonly ImageProxy DocumentsManagerCancel =
            new ImageProxy("documents_manager_cancel.svg",
                IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy DocumentsManagerResume =
            new ImageProxy("documents_manager_resume.svg",
                IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy DocumentsManagerPause =
            new ImageProxy("documents_manager_pause.svg",
                IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// AdHocDashboardIconSource and AdHocOverviewIconSource share adhoc_48.svg and differ in
        /// kind. The keys ahHighlights, ahOverviewContent and ahProducts select the three
        /// OfferingButton AdHoc proxies.
        /// </summary>
        public static readonly ImageProxy AdHocDashboardIconSource =
            new ImageProxy("adhoc_48.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy ContactsDashboardIconSource =
            new ImageProxy("contacts.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// Loads news_local.svg like NewsLocal, but with BlackButton, so the LOCAL key does not
        /// return this field.
        /// </summary>
        public static readonly ImageProxy GermanSwissWebinars =
            new ImageProxy("news_local.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy CampaignDashboardIconSource =
            new ImageProxy("firstaid.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy AdHocHamburgerIconSource =
            new ImageProxy("adhoc_24.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy AdHocHighlightsIconSource =
            new ImageProxy("adhoc_highlights.svg", IconButtonKinds.OfferingButton, 1f);

        public static readonly ImageProxy AdHocProductsIconSource =
            new ImageProxy("myselection48.svg", IconButtonKinds.OfferingButton, 1);

        public static readonly ImageProxy AdHocOverviewIconSource =
            new ImageProxy("adhoc_48.svg", IconButtonKinds.OfferingButton, 1);

        /// <summary>
        /// Returned for the keys CaseStudy and Webinar. CaseStudyChinaIconSource below is returned
        /// for CaseStudyChina.
        /// </summary>
        public static readonly ImageProxy CaseStudyIconSource =
            new ImageProxy("casestudies.svg", IconButtonKinds.BlackButton, 1);
        
        public static readonly ImageProxy WebinarsIconSource =
            new ImageProxy("webinars.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy WebinarsDashboardIconSource =
            new ImageProxy("webinars_dashboard.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy WebinarsHamburgerIconSource =
            new ImageProxy("webinars_hamburger.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// These four are private, so GetByKeyFallback is the only way out of the class for them,
        /// through the keys ITBLD, ITIND, ITMCH and ITMOB. ClearCache reflects over public fields
        /// only and never reaches them.
        /// </summary>
        private static readonly ImageProxy BevITBLDCategoryIconSource =
            new ImageProxy("bev_ITBLD.svg", IconButtonKinds.OfferingButton, 1);

        private static readonly ImageProxy BevITINDCategoryIconSource =
            new ImageProxy("bev_ITIND.svg", IconButtonKinds.OfferingButton, 1);

        private static readonly ImageProxy BevITMCHCategoryIconSource =
            new ImageProxy("bev_ITMCH.svg", IconButtonKinds.OfferingButton, 1);

        private static readonly ImageProxy BevITMOBCategoryIconSource =
            new ImageProxy("bev_ITMOB.svg", IconButtonKinds.OfferingButton, 1);

        public static readonly ImageProxy CaseStudyChinaIconSource =
            new ImageProxy("case_study_China.svg", IconButtonKinds.BlackButton, 1);

        public static readonly ImageProxy ShareUrlIconSource =
            new ImageProxy("share-url.svg", IconButtonKinds.BlackButton, 1);

        /// <summary>
        /// GetOfferingIcon writes each proxy it builds into this dictionary, keyed by the content
        /// id, and ClearContentItemIconsCache replaces it. GetImageProxyByKey does not consult it,
        /// so the service is asked again on every lookup.
        /// </summary>
        private static Dictionary<string, ImageProxy> _contentItemIconsCache = new Dictionary<string, ImageProxy>();

        /// <summary>
        /// Resolution order is the icon service first, then the fixed key switch, then
        /// DefaultItemIconSource. A service entry for a key such as RAIL therefore wins over
        /// IndustryRail. Example: key "PN4" with no service file gives OfferingSafety; key "xyz"
        /// with no service file gives DefaultItemIconSource.
        /// </summary>
        public static ImageProxy GetImageProxyByKey(ContentItem contentItem)
        {
            // A null item skips the service and goes straight to the switch with a null key. That
            // key matches no case and yields DefaultItemIconSource.
            if (contentItem == null)
                return GetByKeyFallback(null);

            // Key is passed on unchecked, so a non-null item with a null Key still goes to the
            // service first.
            var imageProxy = GetOfferingIcon(contentItem.Key);
            if (imageProxy != null)
                return imageProxy;

            // Reached when the service returned no file name; the same key is then tried against
            // the fixed switch.
            return GetByKeyFallback(contentItem.Key);
        }

        /// <summary>
        /// Accepts any string, including null. The switch below has no null case, so null, empty
        /// and unlisted keys all reach the final return.
        /// </summary>
        private static ImageProxy GetByKeyFallback(string key)
        {
            // String cases compare ordinally and case-sensitively, so "rail" or "Rail" fall
            // through to DefaultItemIconSource. Stacked labels let several keys, often a readable
            // name plus one or two ids, share one proxy. A given key can appear in only one label,
            // because the compiler rejects duplicate cases.
            switch (key)
            {
                case "installBase":
                    return ServicesSelectInstallBase;
                case "serviceOfferings":
                    return ServicesBrowseOffering;
                case "RAIL":
                case "9AAC184076":
                    return IndustryRail;
                case "BUILDINGS":
                case "9AAC177267A":
                case "9AAC167236":
                    return IndustryBuildings;
                case "IADataCenters":
                case "DATA_CENTERS":
                case "9AAC184072":
                    return IndustryDatacenters;
                case "9AAC172658B":
                case "9AAC816622A":
                    return IndustryEV;
                case "SOLAR":
                case "9AAC184075":
                    // AppConstants.IsChinaDashboard is read each time this case runs, so the
                    // result follows its current value. With it true, SOLAR returns the same
                    // IndustryEV as 9AAC172658B.
                    return AppConstants.IsChinaDashboard ? IndustryEV : IndustrySolar;
                case "WIND_POWER":
                case "9AAC184077":
                    return IndustryWindmill;
                case "IAFoodAndBeverage":
                case "FOOD_AND_BEVERAGE":
                case "9AAC184073":
                    return IndustryFood;
                case "NEWSOVERVIEW_SALESTOOLS":
                    return NewsSalesTools;
                case "NEWSOVERVIEW_MARKETINFO":
                    return NewsMarketInfo;
                case "IAMarine":
                case "MARINE":
                case "9AAC184078":
                    return IndustryMarine;
                case "OIL_GAS":
                case "9AAC188694":
                    return IndustryOilGas;
                case "9AAC600000":
                    return IndustryInfrastructureAir;
                case "9AAC600015":
                    return IndustryInfrastructureLand;
                case "PN5":
                case "PN7":
                    return OfferingBuildingAutomation;
                case "PN1":
                    return OfferingElectricalDistribution;
                case "PN2":
                    return OfferingElectricalInstallation;
                case "PN3":
                    return OfferingIndustrialAutomation;
                case "9AAC720001":
                    return OfferingMediumVoltage;
                case "PN6":
                    return OfferingResidentialProducts;
                case "PN4":
                    return OfferingSafety;
                case "9AAC825628":
                    return OfferingLorviRio;
                case "PN9":
                    return IndustrySmartSensor;
                case "lifeCycle":
                    return ServicesLifecycleManagement;
                case "J2DBNDES":
                    return BusinessDesignConsultant;
                case "J2DBNDIS":
                    return BusinessDistribution;
                case "J2DBNINST":
                    return BusinessCustomerBenefits;
                case "J2DBNPAN":
                    return BusinessEnclosures;
                case "J2DBNOEM":
                    return BusinessManufacturer;
                case "J2DBNSYS":
                    return BusinessSolarHouse;
                case "J2DBNEPC":
                    return BusinessEngineering;
                case "J2DBINGE":
                    return BusinessIngeniere;
                case "J2DBCON":
                    return BusinessConsultant;
                case "J2DBINST":
                    return BusinessInstaller;
                case "J2DBNINN":
                    return OurBusinessBuildings;
                case "ourBusiness":
                    return OurBusinessGrid;
                case "lorviRio":
                    return LorviRioGrid;
                case "EMOBILITY":
                    return NewsEmobility;
                case "GRIDS":
                    return NewsGrids;
                case "MICROGRIDS":
                    return NewsMicrogrids;
                case "OTHER":
                    return NewsOther;
                case "LOCAL":
                    return NewsLocal;
                case "ourBusinessTelnevex":
                    return OurBusinessFactoryStickyHeader;
                case "lorviRioIntroducing":
                    return LorviRioManualMonitoring;
                case "lorviRioImpactOfDigitalization":
                    return LorviRioCloud;
                case "ourBusinessHome":
                    return OurBusinessHome;
                case "ourBusinessIntroduction":
                    return OurBusinessGlobeStickyHeader;
                case "ourBusinessMns":
                    return OurBusinessDatabaseStickyHeader;
                case "ourBusinessSustainable":
                    return OurBusinessSolarStickyHeader;
                case "ourBusinessMiniature":
                    return OurBusinessHomeConnectionStickyHeader;
                case "lorviRioElectricalDistribution":
                    return OurBusinessMiniatureCircuitBreaker;
                case "ourBusinessValsalin":
                    return OurBusinessBuildingStickyHeader;
                case "9AAC600068":
                case "lorviRioRealWorldApps":
                    return LorviRioSmartTower;
                case "lorviRioProductsAndSolutions":
                    return LorviRioDevice;
                case "ourBusinessGotthard":
                    return OurBusinessGotthard;
                case "ourBusinessConsorzio":
                    return OurBusinessConsorzio;
                case "PRODUCT_GROUP":
                    return ProductGroup48IconSource;
                case "ALL":
                    return All48IconSource;
                // Four keys share New48IconSource; one of them contains punctuation and is matched
                // character for character like every other key.
                case "PN12Z":
                case "PN12":
                case "PNNew":
                case "NEW&^@":
                    return New48IconSource;
                case "BUSINESS":
                    return Business48IconSource;
                case "INDUSTRY":
                    return Industry48IconSource;
                
                // Six consecutive ids ending in Z each map to a different Industry proxy; the
                // order of cases has no effect on the result.
                case "9AAC400001Z":
                    return IndustryPowerTransmitter;
                case "9AAC400002Z":
                    return IndustryModem;
                case "9AAC400003Z":
                    return IndustryEnviromentCare;
                case "9AAC400004Z":
                    return IndustryEscalator;
                case "9AAC400005Z":
                    return IndustryCoalPlant;
                case "9AAC400006Z":
                    return IndustryBottleGlass;
    
                case "SERVICE":
                    return NewsService;
                case "OIL_GAS_CHEMICALS":
                    return OurBusinessValsalin;
                case "POWER_GENRATION_WATER":
                    return NewsPowerGeneration;
                case "ahHighlights":
                    return AdHocHighlightsIconSource;
                case "ahOverviewContent":
                    return AdHocOverviewIconSource;
                case "ahProducts":
                    return AdHocProductsIconSource;
                // The key is spelled differently from the field it returns,
                // BusinessBundlingAndPackaging, and content must send exactly this string.
                case "boundingAndPackaging":
                    return BusinessBundlingAndPackaging;
                case "9AAC133449":
                    return IAEnergyServicesIconSource;
                case "IACement":
                    return IndustryCement;
                case "9AAC124956":
                    return IndustryChemical;
                case "IAMining":
                    return IndustryMining;
                case "9AAC123932":
                    return IndustryIAOilAndGas;
                case "9AAC800262":
                    return IndustryPharmaceutical;
                case "9AAC910038":
                    return IndustryPowerGeneration;
                case "IAPulpAndPaper":
                    return IndustryPulpAndPaper;
                case "9AAC600034":
                case "9AAC135257":
                    return IndustryWater;
                // These four cases are the only route to the private Bev category proxies.
                case "ITBLD":
                    return BevITBLDCategoryIconSource;
                case "ITMCH":
                    return BevITMCHCategoryIconSource;
                case "ITMOB":
                    return BevITMOBCategoryIconSource;
                case "ITIND":
                    return BevITINDCategoryIconSource;
                case "Webinar":
                    return WebinarsIconSource;
                case "CaseStudy":
                    return CaseStudyIconSource;
                case "CaseStudyChina":
                    return CaseStudyChinaIconSource;
            }

            // Unlisted keys and null end here, which is why lookups always return a proxy.
            return DefaultItemIconSource;
        }

        /// <summary>
        /// Reads a kind from an id of the form iconkind-{KindName}-rest. Any other id gives
        /// OfferingButton, the same kind GetOfferingIcon uses. iconImageId must not be null, since
        /// StartsWith is called on it directly.
        /// </summary>
        private static IconButtonKinds ParseContentItemIconIconKind(string iconImageId)
        {
            // custom formats:
            // "iconkind-{IconKindName}-rest_of_image_id"
            if (iconImageId.StartsWith("iconkind-") == true)
            {
                // Example: "iconkind-BlackButton-icon-a" splits into four parts. Only arr[1] is
                // used; the rest only has to exist, so "iconkind-BlackButton" with two parts falls
                // through. Enum.IsDefined with a string checks names case-sensitively, so
                // "blackbutton", an empty middle part or a numeric "3" all fail.
                var arr = iconImageId.Split('-');
                if (arr.Length > 2 && Enum.IsDefined(typeof(IconButtonKinds), arr[1]) == true)
                    return (IconButtonKinds) Enum.Parse(typeof(IconButtonKinds), arr[1]);
            }
            // Fallback for ids without the prefix, with too few parts or with an unknown kind
            // name.
            return IconButtonKinds.OfferingButton;
        }

        /// <summary>
        /// Assigns a new empty dictionary rather than calling Clear. The proxies that were stored
        /// get no ClearCache call, and ClearCache below does not touch this dictionary, so neither
        /// method implies the other.
        /// </summary>
        public static void ClearContentItemIconsCache()
        {
            _contentItemIconsCache = new Dictionary<string, ImageProxy>();
        }

        /// <summary>
        /// Reflection picks up every public static field, so a new public proxy is covered without
        /// editing this method. Private proxies such as the Bev category fields are skipped.
        /// </summary>
        public static void ClearCache()
        {
            var fields = typeof(SvgImageProvider)
                .GetFields(BindingFlags.Public | BindingFlags.Static);

            foreach (var field in fields)
            {
                // GetValue(null) is used because static fields have no instance. The as cast
                // yields null for any public static field that is not an ImageProxy, and ?. then
                // skips it.
                var imageProxy = field.GetValue(null) as ImageProxy;

                imageProxy?.ClearCache();
            }
        }

        private static ImageProxy GetOfferingIcon(string cid)
        {
            // The service is resolved on every call, not kept in a field, so the lookup uses
            // whatever the resolver supplies at that moment. The result is used without a null
            // check.
            var svgIconService = Resolver.Resolve<ISvgIconService>();
            var svgFileName = svgIconService.GetSvgFile(cid);

            // Null and empty both count as no icon. The null return sends GetImageProxyByKey on to
            // the fixed switch.
            if (string.IsNullOrEmpty(svgFileName))
            {
                return null;
            }
            
            // Every service-provided icon gets the OfferingButton kind, whatever the key, and a
            // new proxy is built on each call that gets a name.
            var imageProxy = ImageProxy.FromRawText(svgFileName, IconButtonKinds.OfferingButton);
            // Indexer assignment adds or replaces the entry, so repeated lookups of one cid keep
            // only the latest proxy. Dictionary rejects a null key, so this step needs cid to be
            // non-null.
            _contentItemIconsCache[cid] = imageProxy;
            return imageProxy;
        }
    }
}
