/*
 * Supplies every colour the app draws with and picks the light or dark variant at call time.
 * Initialize caches the system theme, read from Xamarin.Forms or, on UWP, from a resolved graphics
 * helper. ReloadAppTheme re-reads it; when it has changed and no user choice is set, it clears the
 * SVG icon caches and re-applies the navigator's presentation mode. A SelectedAppTheme other than
 * Unspecified overrides the system theme for every themed getter and raises
 * SelectedAppThemeChanged. The getter methods go through GetThemeColor on each call, so their
 * result follows the theme, while the readonly fields hold fixed values.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using VelbeVik.Services;
using SkiaSharp;
using VelbeVik.Utilities.Layout;
using VelbeVik.Controls;
using VelbeVik.Navigator;
using VelbeVik.Utilities.Image;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik
{
    /// <summary>
    /// Keeps every member through Xamarin linking even if no code references it directly.
    /// </summary>
    [Preserve( AllMembers = true )]
    public static class Colors
    {
        /// <summary>
        /// Last theme read from the system; it stays Unspecified, which GetThemeColor treats as
        /// light, until Initialize or ReloadAppTheme runs.
        /// </summary>
        private static OSAppTheme _currentAppTheme;
        /// <summary>
        /// The user's override; Unspecified means follow the system theme.
        /// </summary>
        private static OSAppTheme _selectedAppTheme;

        /// <summary>
        /// Should run before the themed getters are used; otherwise a dark system theme gives light
        /// colours until ReloadAppTheme sees the change.
        /// </summary>
        public static void Initialize()
        {
            _currentAppTheme = Device.RuntimePlatform != Device.UWP
                ? Application.Current.RequestedTheme
                : Resolver.Resolve<VelbeVik.Base.IGraphicsHelper>().GetSystemTheme;
        }

        /// <summary>
        /// Only read by ReloadAppTheme, where on platforms other than UWP it suppresses any theme
        /// reload.
        /// </summary>
        public static bool IsInTheBackground { get; set; } = false;

        /// <summary>
        /// Re-reads the system theme and acts only on a change, so repeated calls under the same
        /// theme do nothing.
        /// </summary>
        public static void ReloadAppTheme()
        {
            // if the users sets the device theme to dark mode the OSAppTheme is automatically set and we don't have to do anything
            if ( IsInTheBackground && Device.RuntimePlatform != Device.UWP ) return;

            OSAppTheme appTheme = Device.RuntimePlatform != Device.UWP 
                ? Application.Current.RequestedTheme 
                : Resolver.Resolve<VelbeVik.Base.IGraphicsHelper>().GetSystemTheme;

            if (_currentAppTheme != appTheme)
            {
                // The cache is updated even while a user override is active, so CurrentAppTheme is
                // correct again once the override returns to Unspecified.
                _currentAppTheme = appTheme;

                // With a user override in force the visible theme did not change, so the cache
                // clearing and mode change are skipped.
                if (SelectedAppTheme == OSAppTheme.Unspecified )
                {
                    // Cached SVG images may carry the old theme's colours, so both caches are
                    // emptied before the presentation mode is re-applied.
                    SvgImageProvider.ClearCache();
                    SvgImageProvider.ClearContentItemIconsCache();
                    var navigator = Resolver.Resolve<INavigator>();
                    // Re-applies the current mode rather than switching to a new one: SalesMode
                    // stays SalesMode and any other mode becomes Standard, so a navigator in
                    // Standard mode gets ChangeApplicationMode(Standard).
                    var presentationMode = navigator.CurrentPresentationMode == Services.Portfolio.PresentationMode.SalesMode ? Services.Portfolio.PresentationMode.SalesMode : Services.Portfolio.PresentationMode.Standard ;
                    navigator.ChangeApplicationMode(presentationMode);
                }

            }
        }

        /// <summary>
        /// The effective theme for all getters: the user's selection wins, otherwise the cached
        /// system theme is used.
        /// </summary>
        private static OSAppTheme CurrentAppTheme
        {
            get
            {
                if (SelectedAppTheme != OSAppTheme.Unspecified)
                {
                    return SelectedAppTheme;
                }

                return _currentAppTheme;
            }
        }

        public static OSAppTheme SelectedAppTheme
        {
            get
            {
                return _selectedAppTheme;
            }
            set 
            {
                // Setting the same value again does nothing and raises no event.
                if (_selectedAppTheme != value)
                {
                    _selectedAppTheme = value;

                    // On UWP the choice is only stored here and takes effect through
                    // CurrentAppTheme; elsewhere Xamarin.Forms is also told via UserAppTheme.
                    if ( Device.RuntimePlatform != Device.UWP )
                    {
                        Application.Current.UserAppTheme = value;
                    }

                    // Raised with a null sender and null args, so handlers cannot rely on either.
                    SelectedAppThemeChanged?.Invoke( null, null );
                }
                    
            }
        }

        public static event EventHandler SelectedAppThemeChanged;

        /// <summary>
        /// Returns the dark variant only when the effective theme is Dark; Light and Unspecified
        /// both give the light colour. A missing dark colour falls back to the light one, so
        /// GetThemeColor(White) is White in both themes.
        /// </summary>
        private static Color GetThemeColor(Color lightModeColor, Color? darkModeColor = null)
        {
            if (CurrentAppTheme == OSAppTheme.Dark)
                return darkModeColor ?? lightModeColor;

            return lightModeColor;
        }

        /// <summary>
        /// Same rule for the SkiaSharp colours used in canvas drawing.
        /// </summary>
        private static SKColor GetThemeColor(SKColor lightModeColor, SKColor? darkModeColor = null)
        {
            if ( CurrentAppTheme == OSAppTheme.Dark )
                return darkModeColor ?? lightModeColor;

            return lightModeColor;
        }

        /// <summary>
        /// Maps a 0 to 1 fraction to a byte by truncating: 0.3 gives 76.5, then 76.
        /// </summary>
        public static byte ConvertToByte(double value) => (byte)(255 * value);

        //OFFERINGS
        public static Color WhiteIconColor() => GetThemeColor(White, Gray84);
        /// <summary>
        /// Each getter re-reads the theme when called, so a caller that stored an earlier result
        /// must call again after a theme change.
        /// </summary>
        public static Color WhiteIconDisabledColor() => GetThemeColor(Gray43, Gray94);
        public static Color DrawerIconColor() => White;
        public static Color DrawerIconDisabledColor() => BlueGreen1;
        public static Color SocialIconColor() => Gray43;
        public static Color SocialIconDisabledColor() => GraySnow;
        public static Color SocialIconHoveredColor() => GrayDark;
        public static Color BlackIconColor() => GetThemeColor(Black, Gray84);
        public static Color BlackIconHoveredColor() => GetThemeColor(Color.FromRgb(25, 0, 0), Color.FromRgb(230, 230, 230));
        public static Color BlackIconDisabledColor() => GetThemeColor(GrayLight, Gray35);
        /// <summary>
        /// Gray43 in both themes.
        /// </summary>
        public static Color FileIconNotDownloadedColor() => GetThemeColor(Gray43, Gray43);
        /// <summary>
        /// Delegates so that downloaded file icons stay in step with BlackIconColor in both themes.
        /// </summary>
        public static Color FileIconDownloadedColor() => BlackIconColor();
        public static Color OfferingButtonIconColor() => GetThemeColor(White, Gray84);
        public static Color OfferingButtonIconDisabledColor() => GetThemeColor(Black, Gray84);
        public static Color RedIconColor() => Red;
        public static Color RedIconHoveredColor() => Red;
        public static Color RedIconDisabledColor() => GrayDark;
        public static Color FileIconColor() => Gray43;
        public static Color LightGrayIconColor() => GetThemeColor(GrayLight, Gray43);

        public static Color BackgroundColor() => GetThemeColor(WhiteHover, GrayCod);
        // LEGAL DISCLAIMER
        public static Color LegalDisclaimerBackgroundColor() => GetThemeColor(White, GrayEclipse);
        // SIDE LIST
        public static Color BorderColor() => GetThemeColor(GrayLight, DarkThemeFrameColor);
        // CUSTOM CONNECT PICKER
        public static Color CustomConnectPickerBackgroundColor() => GetThemeColor(Color.Transparent, Gray20);
        // SIDE LIST
        public static Color SideListBackgroundColor() => GetThemeColor(Gray94, Gray20);
        // SIDE LIST ITEM
        public static Color SideListItemBackgroundColor() => GetThemeColor(White, Gray20);
        // DASHBOARD
        public static Color DashboardBackgroundColor() => GetThemeColor(WhiteHover, BlackBackground);
        // TOPBARS - HEADER
        public static Color TopBarsBackgroundColor() => GetThemeColor(White, BlackBackground);
        // OFFERING CONTROLS
        public static Color ControlsBackgroundColor() => GetThemeColor(White, Gray20);
        public static Color DisabledControlColor() => GetThemeColor(GrayLight, GrayCod);
        // HOVER
        public static Color SimpleHoverColor() => GetThemeColor(Gray94, GrayEclipse);
        // PRESSED
        public static Color SimplePressedColor() => GetThemeColor(GraySnow, GrayDark);
        // MARKER
        public static Color MarkerColor() => GetThemeColor(Black, Gray37);
        /// <summary>
        /// In dark mode the red hover and selected states turn grey, GrayCod and Gray35.
        /// </summary>
        public static Color RedHoverButtonColor() => GetThemeColor(RedHoverDark, GrayCod);
        public static Color RedSelectedButtonColor() => GetThemeColor(Red, Gray35);
        // MATERIAL BUTTON
        public static Color ButtonSelectedBackgroundColor() => GetThemeColor(Color.FromRgb(229, 229, 229), Gray43);
        public static Color ButtonSelectedHoverBackgroundColor() => GetThemeColor(Color.FromRgb(216, 216, 216), Gray15);
        // RELATED PRODUCTS
        public static Color RelatedProductsBackgroundColor() => Color.FromRgba(235, 235, 235, ConvertToByte(0.3));
        // HOME VIEW
        // ReSharper disable once UnusedMember.Global
        public static SKColor DropShadowStartColor() => GetThemeColor(new SKColor(0, 0, 0, ConvertToByte(0.2)), new SKColor(0, 0, 0, ConvertToByte(0.1)));
        public static Color BenefitsBackgroundColor() => GetThemeColor(GrayLight, Gray20);
        // CHECK CELL
        public static Color ColorTopBarBackground() => GetThemeColor(White, Black);
        public static Color CheckableCellButtonSelectedColor() => GrayNobel;
        public static Color CheckableCellButtonColor() => GrayDark;
        public static Color ProgressBarMainColor() => Red;
        public static Color ProgressBarUnknownColor() => GetThemeColor(GrayWhisper, GrayEclipse);
        public static Color ColorHamburgerBackground() => GetThemeColor(GraySnow, GrayCod);
        /// <summary>
        /// No dark colour is given, so this is White in both themes.
        /// </summary>
        public static Color ColorSalesModeBackground() => GetThemeColor(White);
        public static Color ColorSalesModeBottomBar() => GetThemeColor(GraySnow, Gray15);
        /// <summary>
        /// Passes an already themed colour as the light value, so the result equals
        /// ColorSalesModeBottomBar in both themes: GraySnow in light mode and Gray15 in dark.
        /// </summary>
        public static Color ColorSalesModeButtonBackground() => GetThemeColor(ColorSalesModeBottomBar());

        public static Color StickyHeaderSubsectionBackgroundColor() => GetThemeColor(Gray94, Gray15);
        public static Color StatusInfoBarBackgroundColor() => GetThemeColor(Black, GrayWhisper);
        public static Color WebViewTopBarBackgroundColor() => GetThemeColor(GraySnow, Black);
        public static Color SocialMediaButtonBackgroundColor() => GetThemeColor(White, GrayCod);
        public static Color EventEvenListItemBackgroundColor() => GetThemeColor(Gray94, Gray15);
        public static Color ShowMoreContextMenuButtonHoverColor() => GetThemeColor(GrayLight, Gray43);
        public static Color ShowMoreContextMenuSeparatorColor() => GetThemeColor(GrayLight, Gray94);
        /// <summary>
        /// Gray43 in both themes.
        /// </summary>
        public static Color ControlsGrayColor() => GetThemeColor(Gray43);
        public static Color PdfPageSelectorBackgroundColor() => GetThemeColor(Gray94, GrayNobel);
        public static Color PdfPageSelectorTopBarColor() => GetThemeColor(GrayLight, GrayEclipse);
        public static Color StickyHeaderBackgroundColor() => GetThemeColor(Color.Transparent, GrayCod);
        public static Color AddToCalendarButtonColor() => GetThemeColor(GrayLight, GrayEclipse);
        public static Color ActivityIndicatorColor() => GetThemeColor(GrayEclipse, GrayLight);
        /// <summary>
        /// Black in light mode and White in dark.
        /// </summary>
        public static Color SideListOverlayColor() => GetThemeColor(Black, White);
        public static Color StarsColor() => GetThemeColor(Black, Gray84);

 
        //LIGHT
        // TOP BARS
        public static Color WhiteTextColor() => White;
        /// <summary>
        /// These text colours are fixed and ignore the theme.
        /// </summary>
        public static Color BlackTextColor() => Black;
        public static Color RedTextColor() => Red;
        public static Color BaseTextColor() => GetThemeColor(Black, Gray84);
        /// <summary>
        /// The inverse of BaseTextColor: White on light, Black on dark.
        /// </summary>
        public static Color SelectedBaseTextColor() => GetThemeColor(White, Black);
        public static Color GrayTextColor() => GetThemeColor(Gray43, Gray94);
        public static Color LightGrayTextColor() => GetThemeColor(GrayDark, GrayLight);
        /// <summary>
        /// Gray15 in both themes.
        /// </summary>
        public static Color DarkGrayTextColor() => GetThemeColor(Gray15, Gray15);
        public static Color HypertextColor() => GetThemeColor(BlueGreen1, BlueGreen2);
        // Material buttons
        public static Color ColorDisabledButtonText() => GetThemeColor(GrayNobel, Gray43);
        public static Color UrlColor() => GetThemeColor(Color.Blue, LightBlue);

        //BASIC
        public static readonly Color Red = Color.FromRgb(255, 0, 15);
        /// <summary>
        /// Alpha 204 of 255 is 80% opacity.
        /// </summary>
        public static readonly Color RedSemi = Color.FromRgba(255, 0, 15, 204);
        public static readonly Color RedHoverDark = Color.FromRgb(178, 0, 8);
        public static readonly Color RedHover = Color.FromRgb(255, 25, 38);

        public static readonly Color DarkRed = Color.FromRgb(222, 0, 0);

        public static readonly Color Orange = Color.FromRgb(153, 64, 0);

        public static readonly Color DravevioGreen = Color.FromRgb(0, 122, 51);
        public static readonly Color DravevioYellow = Color.FromRgb(255, 209, 0);
        public static readonly Color DravevioBlue = Color.FromRgb(0, 76, 150);

        public static readonly Color BlueGreen1 = Color.FromRgb(0, 74, 122);
        public static readonly Color BlueGreen2 = Color.FromRgb(0, 117, 184);
        public static readonly Color LightBlue = Color.FromRgb(158, 191, 247);

        /// <summary>
        /// The neutral greys from here to White rise from darkest to lightest, each with equal red,
        /// green and blue.
        /// </summary>
        public static readonly Color Black = Color.FromRgb(0, 0, 0);
        public static readonly Color BlackBackground = Color.FromRgb(15, 15, 15);
        public static readonly Color GrayCod = Color.FromRgb(30, 30, 30);
        public static readonly Color Gray15 = Color.FromRgb(38, 38, 38);
        public static readonly Color Gray20 = Color.FromRgb(51, 51, 51);
        public static readonly Color GrayEclipse = Color.FromRgb(60, 60, 60);
        public static readonly Color DarkThemeFrameColor = Color.FromRgb(69, 69, 69);
        public static readonly Color Gray35 = Color.FromRgb(89, 89, 89);
        public static readonly Color Gray37 = Color.FromRgb(94, 94, 94);
        public static readonly Color Gray43 = Color.FromRgb(110, 110, 110);
        public static readonly Color GrayNobel = Color.FromRgb(160, 160, 160);
        public static readonly Color GrayDark = Color.FromRgb(169, 169, 169);
        public static readonly Color GrayLight = Color.FromRgb(210, 210, 210);
        public static readonly Color Gray84 = Color.FromRgb(219, 219, 219);
        public static readonly Color GrayWhisper = Color.FromRgb(235, 235, 235);
        public static readonly Color Gray94 = Color.FromRgb(240, 240, 240);
        public static readonly Color GraySnow = Color.FromRgb(250, 250, 250);
        public static readonly Color WhiteHover = Color.FromRgb(252, 252, 252);
        public static readonly Color White = Color.FromRgb(255, 255, 255);
        public static readonly Color WhiteSemi = Color.FromRgba(255, 255, 255, 204);

        /// <summary>
        /// A fraction of 0.2 becomes alpha 51 of 255; each paint is created once and shared by all
        /// users of the field.
        /// </summary>
        public static readonly SKPaint HoverFrameBrush =
            new SKColor(0, 0, 0, ConvertToByte(0.2)).ToPaint();

        /// <summary>
        /// 0.3 gives alpha 76, since 76.5 is truncated.
        /// </summary>
        public static readonly SKPaint HoverFramePressedBrush =
            new SKColor(0, 0, 0, ConvertToByte(0.3)).ToPaint();

        /// <summary>
        /// 0.1 gives alpha 25, since 25.5 is truncated.
        /// </summary>
        public static readonly SKPaint HoverFramePressedInteriorBrush =
            new SKColor(0, 0, 0, ConvertToByte(0.1)).ToPaint();

        // Battery status bar colors
        public static readonly SKColor ActiveStatusColor = new SKColor( ConvertToByte( 0.96 ), ConvertToByte( 0.96 ), ConvertToByte( 0.96 ) );
        /// <summary>
        /// 0.75 gives 191 on each channel; the colour is opaque because no alpha is passed.
        /// </summary>
        public static readonly SKColor ClassicStatusColor = new SKColor( ConvertToByte( 0.75 ), ConvertToByte( 0.75 ), ConvertToByte( 0.75 ) );
        /// <summary>
        /// 0.38 gives 96 on each channel, since 96.9 is truncated.
        /// </summary>
        public static readonly SKColor LimitedStatusColor = new SKColor( ConvertToByte( 0.38 ), ConvertToByte( 0.38 ), ConvertToByte( 0.38 ) );
        public static readonly SKColor ObsoleteStatusColor = new SKColor( ConvertToByte( 1.00 ), ConvertToByte( 0.00 ), ConvertToByte( 0.0588235 ) );
    }
}
