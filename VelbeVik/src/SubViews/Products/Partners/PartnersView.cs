/*
 * Shows partner search results: a progress bar, a search header, a collection of partner cells and
 * an empty-list placeholder inside a footer layout. The view listens to PartnersViewModel events.
 * It turns the progress bar on when loading starts, and when loading ends it shows either the
 * collection or the placeholder. The header's search commands copy the entered distance or city
 * into the view model before running the view model's own commands. Picking a new search mode
 * reloads the full partner list with the placeholder held back for that one reload.
 */
using System;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.Buttons;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.Portfolios;
using VelbeVik.Utilities;
using Xamarin.Forms;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.Products.Partners
{
  [ReusableView]
  public class PartnersView : SafeAreaViewBase<PartnersViewModel>
  {
    private CollectionView _collectionView;
    private PartnersSearchHeader _partnerHeader;
    private DashboardProgressBar _progressBar;
    private FullLayoutWithFooter _layout;
    private PortfolioEmptyPlaceholder _placeholder;
    /// <summary>
    /// Set when the search mode changes so that the next empty result does not show the
    /// placeholder. Every show or hide of the placeholder clears it.
    /// </summary>
    private bool SuppressPlaceholderOnce { get; set; }

    protected override void AddContent()
    {
      base.AddContent();

      _layout = new FullLayoutWithFooter { BackgroundColor = Colors.BackgroundColor() };
      Content = _layout;

      _progressBar = new DashboardProgressBar
      {
        HeightRequest = 8,
        IsUnknown = true,
        IsActive = false,
        IsVisible = false
      };
      _layout.Children.Add(_progressBar);

      _partnerHeader = new PartnersSearchHeader();
      _layout.Children.Add(_partnerHeader);

      _collectionView = new CollectionView
      {
        ItemTemplate = new DataTemplate(typeof(PartnerCellButton)),
        BackgroundColor = Color.Transparent,
        Margin = new Thickness(AppConstants.StandardSpace, 0)
      };
      // Inserted at index 0, ahead of the progress bar and header added earlier, so it comes first
      // among the layout's children.
      _layout.Children.Insert(0, _collectionView);

      _placeholder = new PortfolioEmptyPlaceholder { IsVisible = false, Text = "Partners_NoPartners".Localize() };
      _layout.Children.Add(_placeholder);
    }

    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();

      if (!(BindingContext is PartnersViewModel context)) return;

      // Removing before adding keeps repeated binding-context changes on the same view model from
      // attaching a handler twice.
      context.PartnersChanging -= OnPartnersChanging;
      context.PartnersChanging += OnPartnersChanging;

      context.PartnersChanged -= OnPartnersChanged;
      context.PartnersChanged += OnPartnersChanged;

      context.SearchModeChanged -= OnSearchModeChanged;
      context.SearchModeChanged += OnSearchModeChanged;

      _partnerHeader.SearchMode = context.SearchMode;
      _partnerHeader.DistanceUnit = context.CurrentDistanceUnit;
      // Both header commands are rebuilt for each new context. Each one first copies the header's
      // current input into the view model, so the view model's command searches with that value.
      _partnerHeader.SearchByPositionCommand = new Services.Utilities.DelegateCommand(() =>
                                                                                      {
                                                                                        context.SearchDistanceInUnit = _partnerHeader.Distance;
                                                                                        context.SearchByPositionCommand.Execute(null);
                                                                                      });
      _partnerHeader.SearchByCityCommand = new Services.Utilities.DelegateCommand(() =>
                                                                                  {
                                                                                    context.SearchedCity = _partnerHeader.CityName;
                                                                                    context.SearchByCityCommand.Execute(null);
                                                                                  });

      _partnerHeader.SearchModeSelected -= PartnerHeaderOnSearchModelSelected;
      _partnerHeader.SearchModeSelected += PartnerHeaderOnSearchModelSelected;

      // Sets the same initial state that OnPartnersChanged sets after each load.
      if (context.HasItems)
      {
        HidePlaceHolder();
        _collectionView.ItemsSource = context.ViewItems;
      }
      else
      {
        ShowPlaceholder();
      }
    }

    private void OnSearchModeChanged(object sender, PartnerSearchMode partnerSearchMode)
    {
      _partnerHeader.SearchMode = partnerSearchMode;
    }

    /// <summary>
    /// The mode is set first, and for Location this may start a permission request. The flag is
    /// raised before the reload so that an empty result after the switch leaves the placeholder
    /// hidden.
    /// </summary>
    private async void PartnerHeaderOnSearchModelSelected(object sender, PartnerSearchMode partnerSearchMode)
    {
      if (!(BindingContext is PartnersViewModel context)) return;

      context.SearchMode = partnerSearchMode;
      SuppressPlaceholderOnce = true;
      await context.ClearPartners();
    }

    private void OnPartnersChanging(object sender, EventArgs e)
    {
      EnableActivityIndicator();
    }

    private void OnPartnersChanged(object sender, EventArgs e)
    {
      if (!(BindingContext is PartnersViewModel context)) return;

      DisableActivityIndicator();

      if (context.HasItems)
      {
        HidePlaceHolder();
        _collectionView.ItemsSource = context.ViewItems;
      }
      else
      {
        ShowPlaceholder();
      }
    }

    private void DisableActivityIndicator()
    {
      _progressBar.IsActive = false;
      _progressBar.IsVisible = false;
    }

    private void EnableActivityIndicator()
    {
      _progressBar.IsActive = true;
      _progressBar.IsVisible = true;
    }

    private void ShowPlaceholder()
    {
      _collectionView.IsVisible = false;
      // The placeholder stays hidden while the flag is set, and the flag is then cleared so later
      // empty results show it again.
      _placeholder.IsVisible = !SuppressPlaceholderOnce;
      SuppressPlaceholderOnce = false;
    }

    private void HidePlaceHolder()
    {
      _placeholder.IsVisible = false;
      _collectionView.IsVisible = true;
      SuppressPlaceholderOnce = false;
    }
  }
}
