/*
 * Shows a titled tile listing partner cells, a loading spinner and a show-more or search button,
 * stacked top to bottom by hand. The expected call order is StartLoading, which removes the cells
 * and starts the spinner, then EndLoading. EndLoading stops the spinner, sets the button text and
 * rebuilds one cell per item from the bound BaseProductViewModel before requesting a fresh layout.
 * OnGoodLayout measures every child and, when asked, places it. It also records the width and
 * title height that Resize later reuses to build an animated move of the button, which is handed
 * to OnResize subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.DRASALIN.Common.Utilities;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.Partners
{
  public class PartnersSection : ReusableTileButton, IResizable
  {
    private const uint _animationLength = 250;
    private readonly DRAVEVIO.DRASALIN.Common.Utilities.ConnectWeakEventManager _eventManager;
    /// <summary>
    /// Only the partner cells are tracked here, so they can be removed from Children without
    /// touching the title, spinner or button.
    /// </summary>
    private readonly IList<PartnerCellButton> _buttons = new List<PartnerCellButton>();
    private readonly ActivityIndicator _activityIndicator;
    private readonly GoToButton _searchMore;

    public PartnersSection()
    {
      BackgroundColor = Color.Transparent;

      AutomationId = "PartnersSection";

      TitleLabel.FontStyle = FontStyleProvider.FSHeader;
      TitleLabel.TextColor = Colors.BaseTextColor();

      _eventManager = new ConnectWeakEventManager();

      _activityIndicator = new ActivityIndicator { IsRunning = false, Margin = new Thickness(AppConstants.ContentMargin, AppConstants.StandardSpace, AppConstants.ContentMargin, AppConstants.StandardSpace) };
      Children.Add(_activityIndicator);

      _searchMore = new GoToButton
      {
        AutomationId = "PartnersSectionShowMoreBtn",
        Icon = SvgImageProvider.ShowMoreIconSource,
        BackgroundColor = Color.Transparent,
        IsVisible = false
      };
      Children.Add(_searchMore);
    }

    public event EventHandler<ResizeRequest> OnResize
    {
      add => _eventManager.WeakSubscribe(value);
      // Removal is keyed by the handler's target object, not by the delegate itself.
      remove => _eventManager.Unsubscribe(value.Target);
    }

    public string Title
    {
      get => TitleLabel.Text;
      set => TitleLabel.Text = value;
    }

    public void StartLoading()
    {
      CleanupList();
      ShowActivityIdicator();
    }

    /// <summary>
    /// The spinner is hidden before the cells are rebuilt so the next layout pass no longer
    /// reserves space for it.
    /// </summary>
    public void EndLoading()
    {
      HideAtivityIdicator();
      ShowSearchButton();
      CreateItemsList();
      MakeDirty();
      ForceLayout();
    }

    private double ControlWidth { get; set; }
    private double TitleHeight { get; set; }

    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();

      if (!(BindingContext is BaseProductViewModel context)) return;

      // Only the command is bound here; the button's text and visibility are set when loading
      // ends.
      _searchMore.Command = context.ShowMorePartnersCommand;
    }

    private void ShowSearchButton()
    {
      if (!(BindingContext is BaseProductViewModel context)) return;
      // The wording depends on HasMorePartners: show more partners when there are more, otherwise
      // search for partners.
      string text = context.HasMorePartners ? "ProductView_MorePartners".Localize() : "ProductView_SearchPartners".Localize();
      _searchMore.Text = text;
      _searchMore.IsVisible = true;
    }

    private IEnumerable<PartnerViewItem> ViewItems { get; set; }

    /// <summary>
    /// Replaces all cells with one per item in the view model's Partners. A null Partners leaves
    /// the section with no cells. The removals and additions run between BatchBegin and BatchCommit
    /// so they are applied as one batch.
    /// </summary>
    private void CreateItemsList()
    {
      if (!(BindingContext is BaseProductViewModel context)) return;

      ViewItems = context.Partners;

      BatchBegin();

      if (_buttons.Any())
      {
        foreach (var button in _buttons)
        {
          Children.Remove(button);
        }
        _buttons.Clear();
      }

      if (ViewItems != null)
      {
        foreach (var item in ViewItems)
        {
          var partnerCellButton = new PartnerCellButton
          {
            Icon = item.Icon,
            BindingContext = item,
            ShowHeadLine = true,
          };
          Children.Add(partnerCellButton);

          _buttons.Add(partnerCellButton);
        }
      }

      BatchCommit();
    }

    private void CleanupList()
    {
      BatchBegin();
      foreach (var button in _buttons)
      {
        Children.Remove(button);
      }
      _buttons.Clear();
      BatchCommit();
    }

    private void ShowActivityIdicator()
    {
      _activityIndicator.IsVisible = true;
      _activityIndicator.IsRunning = true;
    }

    private void HideAtivityIdicator()
    {
      _activityIndicator.IsVisible = false;
      _activityIndicator.IsRunning = false;
    }

    protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
    {
      // Cells span the width left after the safe-area margins and one content margin on each side.
      ControlWidth = width - SafeArea.HorizontalMargins - AppConstants.ContentMargin * 2;
      var titleSize = TitleLabel.MeasureText(ControlWidth, height);

      // currentY accumulates each block's height and becomes the returned height. The title starts
      // two standard spaces below the top.
      double currentY = 2f * AppConstants.StandardSpace;
      if (shouldLayout)
      {
        TitleLabel.Layout(GetBounds(new Point(LeftMargin, currentY), titleSize));
      }
      currentY += titleSize.Height + 2f * AppConstants.StandardSpace;

      // TitleHeight covers the top padding, the title and the gap below it. For example, with a
      // standard space of 8 and a 20-high title it is 16 + 20 + 16 = 52. Resize adds this to the
      // cell heights.
      TitleHeight = currentY;

      var childCount = _buttons.Count;

      for (int i = 0; i < childCount; i++)
      {
        var useBtn = _buttons[i];
        // Every cell but the last has its bottom line turned off; the last keeps whatever value it
        // already had.
        if (i != childCount - 1)
        {
          useBtn.ShowBottomLine = false;
        }

        var size = useBtn.Measure(ControlWidth, height).Request;
        if (shouldLayout)
        {
          useBtn.Layout(GetBounds(new Point(LeftMargin, currentY), size));
        }
        currentY += size.Height;
      }

      currentY += AppConstants.StandardSpace;

      if (_searchMore != null)
      {
        // The button is measured against the full width, not ControlWidth, and may grow to any
        // height.
        var size = _searchMore.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width);
        if (shouldLayout)
        {
          _searchMore.Layout(GetBounds(LeftMargin, currentY, size.Width, size.Height));
        }
        currentY += size.Height + 2f * AppConstants.StandardSpace;
      }

      // Space for the spinner is added only while it is visible, so hiding it in EndLoading
      // shrinks the tile.
      if (_activityIndicator.IsVisible)
      {
        currentY += AppConstants.StandardSpace;

        var indicatorHeight = AppConstants.ContentMargin;
        if (shouldLayout)
        {
          _activityIndicator.Layout(new Rectangle(Margin.Left + SafeArea.Left, currentY, width - Margin.HorizontalThickness, indicatorHeight));
        }
        currentY += indicatorHeight + AppConstants.StandardSpace;
      }

      return new Size(width, currentY);
    }

    private double LeftMargin => AppConstants.ContentMargin + SafeArea.Left;

    /// <summary>
    /// Computes where the button should sit after the cells change height: every cell's height at
    /// ControlWidth, plus TitleHeight, plus one standard space. These values come from the last
    /// layout pass and are zero before any layout. The move is not run here; it is packaged as a
    /// task factory in the ResizeRequest so subscribers decide when to start it.
    /// </summary>
    public void Resize()
    {
      var totalHeight = _buttons.Sum(x => x.GoodMeasure(ControlWidth, double.PositiveInfinity, MeasureConstraint.Width).Height) + TitleHeight;
      // The button size is measured now, against the tile's current size, and captured for the
      // deferred animation.
      var showMoreSize = _searchMore?.Measure(Width, Height).Request ?? Size.Zero;

      var resizeArgs = new ResizeRequest
      {
        AnimationLength = _animationLength,
        CreateResizeTaskFunc = async () =>
        {
          if (_searchMore != null)
          {
            await LayoutHelper.LayoutTo(_searchMore, GetBounds(LeftMargin, totalHeight + AppConstants.StandardSpace, showMoreSize.Width, showMoreSize.Height), _animationLength);
          }
        }
      };

      _eventManager.InvokeHandlers(nameof(OnResize), this, resizeArgs);
    }
  }
}
