/*
 * Builds one styled icon button for each value of the MenuAction enum. Each button gets an icon
 * looked up by its action, a transparent background when enabled, a grey one when disabled, and
 * the action's name as its automation id. CreateStyledSet drives this: it enumerates every enum
 * value, asks CreateIcon for a button, and wraps each pair in a MenuButton.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using VelbeVik.Utilities.Image;

namespace VelbeVik.Base.ContextMenu
{
    internal class MenuButtonFactory
    {
        public static IEnumerable<MenuButton> CreateStyledSet()
        {
            // ToList runs creation at once, so an action without an icon throws here rather than
            // during later enumeration.
            return AllActions.Select(key => new MenuButton(key, CreateIcon(key))).ToList();
        }

        private static IconButton CreateIcon(MenuAction action)
        {
            // Any MenuAction value added without a matching Icons entry makes the whole set fail
            // to build.
            if (!Icons.ContainsKey(action))
            {
                throw new System.InvalidOperationException($"Un supported action: {action}");
            }

            return new IconButton
            {
                Icon = Icons[action],
                BackgroundColor = EnabledBackgroundColor,
                BackgroundDisabledColor = DisabledBackgroundColor,
                AutomationId = action.ToString(),
            };
        }

        private static readonly Color EnabledBackgroundColor = Color.Transparent;
        private static readonly Color DisabledBackgroundColor = AppConstants.ColorGrey06;

        private static IEnumerable<MenuAction> AllActions =>
            System.Enum.GetValues(typeof(MenuAction)).Cast<MenuAction>().ToArray();

        /// <summary>
        /// Expression-bodied, so each access builds a new dictionary, and CreateIcon reads it twice
        /// per action.
        /// </summary>
        private static Dictionary<MenuAction, ImageProxy> Icons => new Dictionary<MenuAction, ImageProxy>
        {
            { MenuAction.AddToPortfolio, SvgImageProvider.AddToPortfolioButtonIconSource },
            { MenuAction.Edit, SvgImageProvider.CreatePdfButtonIconSource },
            { MenuAction.Share, SvgImageProvider.OpenInExternalAppButtonIconSource }, 
            { MenuAction.SendEmail, SvgImageProvider.SendMailIconSource }, 
            { MenuAction.OpenExternal, SvgImageProvider.OpenInNewWindow }, 
            { MenuAction.Remove, SvgImageProvider.DeleteIconSource },
            { MenuAction.Rename, SvgImageProvider.RenameIconSource }, 
            { MenuAction.OpenProductPage, SvgImageProvider.ProductPageIconSource }, 
            { MenuAction.OpenProductBrowser, SvgImageProvider.ProductBrowserIconSource },
            { MenuAction.Download, SvgImageProvider.DownloadIconSource },
            { MenuAction.Copy, SvgImageProvider.CopyIcon }
        };
    }
}
