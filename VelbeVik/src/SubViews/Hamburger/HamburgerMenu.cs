/*
 * Builds a vertical list of menu buttons from the sections of an IHamburgerContext binding
 * context. It rebuilds the buttons whenever that context raises SectionsChanged, and it refreshes
 * their command state and layout when the HamburgerMenu_LayoutCommandIsDirty message arrives.
 * CreateControls clears the children, and PopulateItems makes one button per menu item, adding it
 * both to Children and to a per-section list stored in _sections. The layout pass walks _sections
 * in order, stacking the buttons from the top at full width.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Hamburger
{
  public class HamburgerMenu : EmptyTileButton
  {
    /// <summary>
    /// Buttons grouped by section in display order. This stays null until the first binding context
    /// arrives, and both the refresh and the layout handle that case.
    /// </summary>
    private List<List<HamburgerMenuButton>> _sections;

    public HamburgerMenu()
    {
      BackgroundColor = Colors.ColorHamburgerBackground();

      MessagingCenter.Subscribe<IMessenger>(this, MessageKeys.HamburgerMenu_LayoutCommandIsDirty.ToString(),
        RefreshHamburgerMenuButtons);
    }

    private void RefreshHamburgerMenuButtons(IMessenger messenger)
    {
      BackgroundColor = Colors.ColorHamburgerBackground();
      // No buttons have been built yet, so only the background colour is refreshed.
      if (_sections == null)
        return;

      foreach (var section in _sections)
      foreach (var hamburgerMenuButton in section)
        Device.BeginInvokeOnMainThread(
          () =>
          {
            // Re-evaluating CanExecute lets the button's enabled state follow the command after
            // the layout was marked dirty.
            hamburgerMenuButton.Command?.ChangeCanExecute();
            hamburgerMenuButton.ForceLayout();
            hamburgerMenuButton.Invalidate();
          });
    }

    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();

      if (BindingContext is IHamburgerContext context)
      {
        // Removing the handler before adding it keeps a rebind to the same context from attaching
        // OnSectionsChanged twice.
        context.SectionsChanged -= OnSectionsChanged;
        CreateControls(context.Sections);
        context.SectionsChanged += OnSectionsChanged;
      }
    }

    private void OnSectionsChanged(object sender, EventArgs eventArgs)
    {
      // The sections are read from the current binding context rather than from the sender.
      if (BindingContext is not IHamburgerContext context)
        return;

      Device.BeginInvokeOnMainThread(
        () =>
        {
          CreateControls(context.Sections);
          MakeDirty();

          ForceLayout();
        });
    }

    private void CreateControls(IEnumerable<MenuSection> sections)
    {
      // Clearing first drops the old buttons, because every button is recreated rather than
      // reused.
      Children.Clear();
      PopulateItems(sections);
    }

    private void PopulateItems(IEnumerable<MenuSection> sections)
    {
      var menuSections = new List<List<HamburgerMenuButton>>();
      foreach (var menuSection in sections)
      {
        var hamburgerMenuSection = new List<HamburgerMenuButton>();

        // This is declared outside the item loop, so afterwards it holds the section's last
        // button, or null if the section had no items.
        HamburgerMenuButton hamburgerMenuButton = null;
        foreach (var menuItem in menuSection.MenuItems)
        {
          hamburgerMenuButton = new HamburgerMenuButton
          {
            DisabledTextColor = Colors.ColorDisabledButtonText(),
            SubtextColor = Colors.RedTextColor(),
            BackgroundColor = Colors.ColorHamburgerBackground(),
            TranslationKey = menuItem.Text,
            Text = menuItem.Text.Localize(),
            EnabledIcon = menuItem.Icon,
            Command = menuItem.Command,
            CommandParameter = menuItem.CommandParameter,
            DisabledIcon = menuItem.DisabledIcon,
            IsNewContentAvailable = menuItem.IsNewContentAvailable
          };
          hamburgerMenuSection.Add(hamburgerMenuButton);
          Children.Add(hamburgerMenuButton);
        }

        // Only the last button of a non-empty section gets a separator, which marks the section
        // boundary. An empty section still adds an empty list.
        if (hamburgerMenuButton != null) hamburgerMenuButton.HasSeparator = true;

        menuSections.Add(hamburgerMenuSection);
      }

      _sections = menuSections;
    }

    protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
    {
      var nextY = 0.0;
      var maxWidth = 0.0;
      var statusBarOffset = AppConstants.MainWindowFrameTopPadding;

      // While _sections is null, i < null is false, so no button is laid out and the size is (0,
      // top padding).
      for (var i = 0; i < _sections?.Count; ++i)
      for (var j = 0; j < _sections[i].Count; ++j)
      {
        var hamburgerMenuButton = _sections[i][j];
        var size = hamburgerMenuButton.Measure(width, height, SafeArea).Request;

        if (shouldLayout)
          hamburgerMenuButton.Layout(new Rectangle(0, nextY, width, size.Height), SafeArea);

        maxWidth = Math.Max(maxWidth, size.Width);
        nextY += size.Height;
      }

      // For example, three buttons each 40 high give a height of 120 plus
      // MainWindowFrameTopPadding, and a width equal to the widest button's request.
      return new Size(maxWidth, nextY + statusBarOffset);
    }
  }
}
