using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik
{
    /// <summary>
    /// Layout sizes, screen state, colours and the country/language checks shared by all views.
    /// The screen values follow the size that the pages report through SetScreenSize; the
    /// country and language values follow the user's settings and are re-read by Refresh.
    /// </summary>
    public static class AppConstants
    {
        /// <summary>
        /// Below this width (in device-independent units) a screen counts as small.
        /// </summary>
        private const double SmallScreenWidth = 600;

        public static double ScreenWidth { get; private set; }

        public static double ScreenHeight { get; private set; }

        public static bool IsSmallScreen => ScreenWidth > 0 && ScreenWidth < SmallScreenWidth;

        /// <summary>
        /// A phone-sized device: its shorter side is below the small-screen width, whatever the
        /// orientation.
        /// </summary>
        public static bool IsCompact => Device.Idiom == TargetIdiom.Phone
                                        || (ScreenWidth > 0 && Math.Min(ScreenWidth, ScreenHeight) < SmallScreenWidth);

        public static bool IsPortrait => ScreenHeight >= ScreenWidth;

        public static void SetScreenSize(double width, double height)
        {
            if (width <= 0 || height <= 0)
                return;
            ScreenWidth = width;
            ScreenHeight = height;
        }

        #region sizes

        public static float StandardSpace => IsSmallScreen ? 4 : 8;

        public static double ContentMargin => IsSmallScreen ? 8 : 16;

        public static int ButtonSize => IsSmallScreen ? 40 : 44;

        public static int PushButtonHeight => IsSmallScreen ? 36 : 40;

        public static double ShadowSize => 4;

        public static double MenuItemHeight => 48;

        public static int OptionsSelectorSize => 40;

        public static double MinimumButtonWidth => 120;

        public static double MinimumWidth => 20;

        public static double MinimumProductImageSize => 80;

        public static int TrainingCellHeight => 80;

        public static double StickyHeaderSpacing => 8;

        public static int StickyHeaderSectionMaxHeight => IsSmallScreen ? 160 : 240;

        public static int StickyHeaderSectionMinHeight => 60;

        public static int BirdsEyeTileSize => IsSmallScreen ? 100 : 140;

        public static int CheckBoxSize => 20;

        public static int ImageStarSizeLarge => 24;

        public static int ImageStarSizeMedium => 16;

        public static Size DravevioBoxSize => new Size(24, 6);

        /// <summary>
        /// Height of the status-bar strip above the main window; the platform keeps the status bar
        /// outside the page, so there is none to leave.
        /// </summary>
        public static double MainWindowFrameTopPadding => 0;

        #endregion

        #region colours

        public static Color ColorWhite => Colors.White;
        public static Color ColorBlack => Colors.Black;
        public static Color ColorDravevioRed => Colors.Red;
        public static Color ColorDravevioBlack => Colors.Black;
        public static Color ColorOrangeI1 => Colors.Orange;
        public static Color ColorGrey01 => Colors.Gray94;
        public static Color ColorGrey03 => Colors.GrayLight;
        public static Color ColorGrey04 => Colors.GrayDark;
        public static Color ColorGrey06 => Colors.Gray43;
        public static Color ColorGrey1 => Colors.Gray43;
        public static Color ColorGrey3 => Colors.Gray35;
        public static Color ShowMoreTextColor => Colors.Gray43;

        #endregion

        #region content keys

        public const string LowVoltageCidForDocuments = "LowVoltageDocuments";
        public const string MediumVoltageCidForDocuments = "MediumVoltageDocuments";
        public const string DefaultLifeCycleManagementDocumentKey = "LifeCycleManagementDocument";

        #endregion

        #region country and language

        public static bool IsRightToLeft { get; private set; }

        public static bool InChina { get; private set; }

        public static bool InChineseLanguage { get; private set; }

        public static bool IsChinaDashboard { get; private set; }

        /// <summary>
        /// Re-reads the values that follow the user's settings.
        /// </summary>
        public static void Refresh()
        {
            var settings = Resolver.Resolve<IUserCurrentSettings>();
            IsRightToLeftAction(settings);
            InChina = IsChina(settings?.Country);
            InChineseLanguage = settings?.Language != null && Languages.zh.CompareToString(settings.Language);
            IsChinaDashboard = InChina;
        }

        public static void IsRightToLeftAction(IUserCurrentSettings userCurrentSettings)
        {
            IsRightToLeft = userCurrentSettings?.CultureInfo?.TextInfo.IsRightToLeft ?? false;
        }

        /// <summary>
        /// The Chinese dashboard is shown to users whose country is China.
        /// </summary>
        public static Task<bool> IsChinaDashboardAction()
        {
            IsChinaDashboard = IsChina(Resolver.Resolve<IUserCurrentSettings>()?.Country);
            return Task.FromResult(IsChinaDashboard);
        }

        private static bool IsChina(string country) => country != null && Countries.CN.CompareToString(country);

        #endregion

        /// <summary>
        /// True when both safe areas hold the same insets.
        /// </summary>
        public static bool Compare(SafeArea first, SafeArea second)
        {
            if (first == null || second == null)
                return first == second;
            return first.Left == second.Left && first.Right == second.Right
                   && first.Top == second.Top && first.Bottom == second.Bottom;
        }

        /// <summary>
        /// The point of an image that cropping keeps in view: its centre.
        /// </summary>
        public static Point GetFocalPoint(string imagePath) => Point.Zero;
    }
}
