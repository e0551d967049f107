/*
 * Shows a horizontal row of social and service icon buttons. Two button sets exist: a normal set
 * and a China dashboard set, and the share button belongs to both. A SocialMediaContext binding
 * wires every button's command and makes the panel visible; any other context hides it. Layout
 * picks the set from the stored context, hides and parks the buttons outside it, and places the
 * chosen ones left to right.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using static VelbeVik.Controls.BasicControls.TileButton2;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.Dashboard;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;

namespace VelbeVik.Controls.Buttons
{
    public class SocialMediaPanel : EmptyTileButton
	{
		private readonly IconButton _facebookButton;
		private readonly IconButton _linkedinButton;
		private readonly IconButton _twitterButton;
		private readonly IconButton _youtubeButton;
		private readonly IconButton _wechatButton;
		private readonly IconButton _shareAppButton;
		private readonly IconButton _onlineServiceButton;

		private SocialMediaContext _context;

		private Size _iconSize;

		private readonly List<IconButton> _chinaDashboardButtons;
		private readonly List<IconButton> _normalDashboardButtons;

		public SocialMediaPanel()
		{
			_facebookButton = new IconButton
			{
				Icon = SvgImageProvider.FacebookIconSource,
				Kind = TileButtonStyle.NoHoverBackground,
	            AutomationId = "FacebookBtn"
            };

			_linkedinButton = new IconButton
			{
				Icon = SvgImageProvider.LinkedInIconSource,
				Kind = TileButtonStyle.NoHoverBackground,
				AutomationId="LinkedidBtn"
			};

			_twitterButton = new IconButton
			{
				Icon = SvgImageProvider.TwitterIconSource,
				Kind = TileButtonStyle.NoHoverBackground,
				AutomationId="TwitterBtn"
			};

			_youtubeButton = new IconButton
			{
				Icon = SvgImageProvider.YoutubeIconSource,
				Kind = TileButtonStyle.NoHoverBackground,
				AutomationId="YoutubeBtn"
			};

			_wechatButton = new IconButton
			{
				Icon = SvgImageProvider.WechatIconSource,
				Kind = TileButtonStyle.NoHoverBackground,
				AutomationId="WechatBtn"
			};

		    _shareAppButton = new IconButton
		    {
		        Icon = SvgImageProvider.ShareAppIconSource,
		        Kind = TileButtonStyle.NoHoverBackground,
				AutomationId="ShareBtn"
			};

		    _onlineServiceButton = new IconButton
		    {
		        Icon = SvgImageProvider.OnlineServiceIconSource,
		        Kind = TileButtonStyle.NoHoverBackground,
				AutomationId="OnlineServiceBtn"
			};

			// Every button is laid out at the Facebook icon's size plus one in each direction.
			_iconSize = new Size(_facebookButton.Icon.ImageSize.Width + 1, _facebookButton.Icon.ImageSize.Height + 1);

			Children.Add(_facebookButton);
			Children.Add(_linkedinButton);
			Children.Add(_twitterButton);
			Children.Add(_youtubeButton);
			Children.Add(_wechatButton);
		    Children.Add(_shareAppButton);
		    Children.Add(_onlineServiceButton);

		    // The share button appears in both lists, which the filter in OnGoodLayout depends on.
		    _normalDashboardButtons = new List<IconButton>
		    {
		        _facebookButton,
		        _linkedinButton,
		        _twitterButton,
		        _youtubeButton,
                _shareAppButton
            };

            _chinaDashboardButtons = new List<IconButton>
		    {
		        _wechatButton,
		        _shareAppButton,
		        _onlineServiceButton
		    };
        }

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			var context = BindingContext as SocialMediaContext;
			// When hidden this way, _context keeps its previous value.
			if (context == null)
			{
				IsVisible = false;
				return;
			}

			IsVisible = true;

			_context = context;

			_facebookButton.Command = context.OpenFacebookCommand;
			_linkedinButton.Command = context.OpenLinkedInCommand;
			_twitterButton.Command = context.OpenTwitterCommand;
			_youtubeButton.Command = context.OpenYoutubeCommand;
			_wechatButton.Command = context.OpenWechatCommand;
			_shareAppButton.Command = context.OpenShareAppCommand;
            _onlineServiceButton.Command = context.OpenOnlineServiceCommand;

		}

		protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
			MeasureConstraint measureConstraint)
		{
			if (!IsVisible)
				return Size.Zero;

			double space = AppConstants.StandardSpace * 2f / 3f;
			var offX = space;
			var offY = space;

			// Without a bound context, the normal set is used.
			var isChineseMarket = _context != null && _context.IsChinaDashboard();

			var children = isChineseMarket ? _chinaDashboardButtons : _normalDashboardButtons;
			// Removes buttons shared with the chosen set, so the share button is never hidden
			// here.
			var otherChildren = (isChineseMarket ? _normalDashboardButtons : _chinaDashboardButtons).Where(ch => !children.Contains(ch));

			foreach (var other in otherChildren)
			{
				other.IsVisible = false;
				// Unused buttons are hidden and parked in a 1x1 rectangle off the top-left corner,
				// even when shouldLayout is false.
				other.Layout(new Rectangle(-1, -1, 1, 1));
			}

			foreach (var child in children)
			{
				child.IsVisible = true;
				if (shouldLayout)
					child.Layout(GetBounds(offX, offY, _iconSize.Width, _iconSize.Height));
				// The gap between icons is offY, which equals space. For example, space 8 and icon
				// width 33 give x = 8, 49, 90 and so on.
				offX = offX + _iconSize.Width + offY;
			}
			// The width ends with a trailing gap: five icons of 33 with space 8 give 8 + 5 × 41 =
			// 213, and the height is 33 + 16 = 49.
			return new Size(offX, _iconSize.Height + 2.0 * space);
		}
	}
}
