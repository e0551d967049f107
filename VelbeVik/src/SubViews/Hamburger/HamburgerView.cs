/*
 * Hosts a content view and a side menu that slides in from the right edge over a dimmed, tappable
 * background, while the content slides left by the menu's width. MenuView is bound to the resolved
 * HamburgerViewContext. When that context reports an executed command, the view waits for the
 * given navigation task and then hides the menu; tapping the background also hides it. ShowMenu
 * and HideMenu animate to the same resting bounds that OnGoodLayout assigns from MenuVisible, so a
 * relayout keeps the open or closed state. Outside UWP, a frame covers the status bar strip above
 * the open menu.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using AbsoluteLayout = VelbeVik.SubViews.Base.AbsoluteLayout;

namespace VelbeVik.SubViews.Hamburger
{
  public class HamburgerView : BaseMainView
  {
    /// <summary>
    /// Duration in milliseconds for each slide and fade.
    /// </summary>
    private const int AnimationLength = 300;
    private readonly AbsoluteLayout _background;
    private readonly IHamburgerContext _context;
    private readonly Easing _easingFunction;
    private readonly NoRoundFrame _statusBarBackground;
    private View _content;
    private View _menuView;
    /// <summary>
    /// Vertical start of the background and the menu. Layout sets it to the base layout's height on
    /// iOS and to 0 elsewhere.
    /// </summary>
    private double _topOffset;

    public HamburgerView()
    {
      _context = Resolver.Resolve<HamburgerViewContext>();
      _context.OnCommandExecuted += ContextOnOnCommandExecuted;

      var tapGestureRecognizer = new TapGestureRecognizer {Command = new DelegateCommand(OnBackgroundTap)};
      // The background starts hidden and fully transparent. ShowMenu shows it and fades it to 0.5,
      // so it dims the content and catches taps.
      _background = new AbsoluteLayout
      {
        BackgroundColor = Colors.Black,
        Opacity = 0,
        IsVisible = false,
        GestureRecognizers = { tapGestureRecognizer }
      };

      Children.Add(_background);

      _easingFunction = Easing.CubicOut;
      // The status bar frame exists only outside UWP, which is why every later use checks it for
      // null.
      if (Device.RuntimePlatform != Device.UWP)
      {
        _statusBarBackground = new NoRoundFrame { BackgroundColor = Colors.BackgroundColor() };
        Children.Add(_statusBarBackground);
      }

      BackgroundColor = Colors.BackgroundColor();
    }

    public View MenuView
    {
      get => _menuView;
      set
      {
        // A null menu gets no binding context but still replaces the old child.
        if (value != null)
          value.BindingContext = _context;
        SetChild(ref _menuView, value);
      }
    }

    public View Content
    {
      get => _content;
      // Inserting at index 0 keeps the content beneath the background and the menu.
      set => SetChild(ref _content, value, 0);
    }

    public bool MenuVisible { get; private set; }

    /// <summary>
    /// Hiding waits for navigation to finish, so the menu stays open while the task runs. A null
    /// task hides the menu at once.
    /// </summary>
    private async void ContextOnOnCommandExecuted(object sender, Task navigationTask)
    {
      if(navigationTask != null)
        await navigationTask;
      await HideMenu();
    }
    
    private async void OnBackgroundTap()
    {
      await HideMenu();
    }

    private void SetChild<T>(ref T currentView, T newView, int? position = default) where T : View
    {
      if (currentView != null)
        Children.Remove(currentView);

      currentView = newView;
      if (!position.HasValue)
        Children.Add(currentView);
      else
        Children.Insert(position.Value, currentView);

      // Raising the menu after every child change keeps it drawn above the content and the
      // background.
      if (_menuView != null)
        RaiseChild(_menuView);
    }

    public async Task ShowMenu(CancellationToken ct)
    {
      if (MenuVisible)
        return;
      
      if (_statusBarBackground != null)
        _statusBarBackground.IsVisible = true;
      // The flag is set before any await, so a second call made during the animation returns
      // early.
      MenuVisible = true;

      var size = MenuView.Measure(Width, Height).Request;

      _background.IsVisible = true;

      // For example, with a width of 400 and a menu request of 300, the menu slides to x 100 and
      // the content to x -300. The menu's height is extended by the bottom safe area.
      var menuAnimation = MenuView.LayoutTo(GetBounds(Width - size.Width, _topOffset, size.Width, Height + SafeArea.Bottom), 
        AnimationLength, _easingFunction, ct);
      var contentAnimation = Content.LayoutTo(GetBounds(-size.Width, 0, Width, Height), 
        AnimationLength, _easingFunction, ct);
      // Unlike the two slides, the fade takes no cancellation token.
      var fadeIn = _background.FadeTo(0.5, AnimationLength, _easingFunction);

      if (_statusBarBackground != null)
      {
        // The status bar frame jumps straight to the menu's final x without animating.
        _statusBarBackground.Layout(new Rectangle(Width - size.Width, 0, size.Width, AppConstants.MainWindowFrameTopPadding));
        var backgroundColor = Colors.BackgroundColor();
        _statusBarBackground.BackgroundColor = backgroundColor;
        BackgroundColor = backgroundColor;
      }

      await Task.WhenAll(menuAnimation, fadeIn, contentAnimation);
    }

    public async Task HideMenu()
    {
      if (!MenuVisible)
        return;
      
      MenuVisible = false;

      var menuSize = MenuView.Measure(Width, Height).Request;

      // The menu slides to x = Width, just past the right edge.
      var menuAnimation = MenuView.LayoutTo(GetBounds(Width, _topOffset, menuSize.Width,
        Height + SafeArea.Bottom), AnimationLength, _easingFunction);
      var contentAnimation = Content.LayoutTo(GetBounds(0, 0, Width, Height),
        AnimationLength, _easingFunction);
      var fadeOut = _background.FadeTo(0, AnimationLength, _easingFunction);
      _statusBarBackground?.Layout(new Rectangle(Width, 0, menuSize.Width, AppConstants.MainWindowFrameTopPadding));
      await Task.WhenAll(menuAnimation, fadeOut, contentAnimation);

      // The overlays are hidden only after the animations finish, so they stay visible while the
      // menu slides out.
      if (_statusBarBackground != null) _statusBarBackground.IsVisible = false;
      _background.IsVisible = false;
      // Setting the resting bounds directly after the animation matches what OnGoodLayout assigns
      // while the menu is closed.
      MenuView.Layout(GetBounds(Width, _topOffset, menuSize.Width, Height + SafeArea.Bottom));
      Content.Layout(GetBounds(0, 0, Width, Height));
    }

    protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
      MeasureConstraint measureConstraint)
    {
      // In a measure-only pass the children are neither measured nor placed, and the full
      // available size is still reported.
      if (shouldLayout)
      {
        var layoutSize = base.OnGoodLayout(width, height, shouldLayout, measureConstraint);
        _topOffset = Device.RuntimePlatform == Device.iOS ? layoutSize.Height : 0;

        _background.Layout(new Rectangle(0, _topOffset, width, height));

        var menuSize = MenuView.Measure(width, height).Request;

        Rectangle menuBounds, contentBounds;
        if (MenuVisible)
        {
          // Rounding the x positions keeps the menu and the content on whole units, so their
          // shared edge lines up.
          menuBounds = GetBounds(Math.Round(width - menuSize.Width), _topOffset, menuSize.Width,
            height + SafeArea.Bottom);
          contentBounds = GetBounds(Math.Round(-menuSize.Width), 0, Math.Round(width), height);
        }
        else
        {
          menuBounds = GetBounds(width, _topOffset, menuSize.Width, height + SafeArea.Bottom);
          contentBounds = GetBounds(0, 0, width, height);
        }

        Content.Layout(contentBounds);
        MenuView.Layout(menuBounds);
      }

      return new Size(width, height);
    }
  }
}
