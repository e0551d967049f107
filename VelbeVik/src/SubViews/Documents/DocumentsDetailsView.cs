/*
 * Shows a product's document list with a header, an optional language filter and a label for an
 * empty result, all inside one FullLayoutWithFooter. AddContent builds the controls.
 * OnBindingContextChanged then fills them from DocumentsDetailsViewModel: it binds the items at
 * once if they are already loaded, or shows the list's refresh indicator until the model's
 * OnDocumentsLoaded event delivers them. Language picks go back to the model through
 * SelectLanguageCommand.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Headers;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Documents
{
    public class DocumentsDetailsView : SafeAreaViewBase<DocumentsDetailsViewModel>
    {
        private DocumentsListHeader _header;
        private ListView _listView;
        private OptionsSelector<DocumentLanguage> _optionsSelector;
        private FullLayoutWithFooter _layout;
        private Label _emptyInfo;
        /// <summary>
        /// Feeds Path and stays null until a model is bound.
        /// </summary>
        private string _title;

        public override IEnumerable<string> Path => new[] { this._title };

        protected override void AddContent()
        {
            base.AddContent();

            this._layout = new FullLayoutWithFooter()
            {
                BackgroundColor = Colors.BackgroundColor(),
            };

            this.Content = this._layout;

            this._header = new DocumentsListHeader();
            this._layout.Children.Add(this._header);

            // No options are added here; OnBindingContextChanged adds them once the model says
            // which languages apply.
            this._optionsSelector = new OptionsSelector<DocumentLanguage>()
            {
                Mode = OptionsSelectorMode.Smart,
                MarkerColor = Colors.Red,
                ButtonColor = Color.Transparent,
                ButtonColor2 = Color.Transparent,
                Margin = new Thickness(AppConstants.ContentMargin, 0),
            };

            this._layout.Children.Add(this._optionsSelector);

            // Starts hidden and gets height only when a load ends with no items.
            this._emptyInfo = new ExtendedLabel
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Colors.GrayTextColor(),
                FontStyle = FontStyleProvider.FSStandard,
                Text = "DocumentsFilteredLabel".Localize(),
                IsVisible = false,
            };

            this._layout.Children.Add(this._emptyInfo);

            this._listView = new PositionListView(ListViewCachingStrategy.RecycleElement)
            {
                Header = new DummyHeader(),
                Footer = new DummyHeader(),
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(typeof(ContextMenuCell<DocumentItem>)),
                Margin = new Thickness(AppConstants.ContentMargin, 0),
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
            };

            // Inserted at index 0, so the list comes before the header, selector and empty label
            // in the layout's child order.
            this._layout.Children.Insert(0, this._listView);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(this.BindingContext is DocumentsDetailsViewModel model))
            {
                return;
            }

            // English-only products get one English option. Otherwise Local, English and Any are
            // offered in that order, keyed by their localized labels.
            if (model.EnglishDocuments)
            {
                this._optionsSelector.AddOptions(new Dictionary<string, DocumentLanguage>
                {
                    { "DocumentLanguage_English".Localize(), DocumentLanguage.English },
                });
            }
            else
            {
                this._optionsSelector.AddOptions(new Dictionary<string, DocumentLanguage>
                {
                    { "DocumentLanguage_Local".Localize(), DocumentLanguage.Local },
                    { "DocumentLanguage_English".Localize(), DocumentLanguage.English },
                    { "DocumentLanguage_Any".Localize(), DocumentLanguage.Any },
                });
            }

            // Marks the model's current language so the selector shows the filter already in
            // effect.
            this._optionsSelector.UpdateSelectionMarker(model.SelectedLanguage);

            this._title = model.ProductTitle;
            this._header.Text = model.ProductTitle;
            // Uses the generic list subtitle when the model gives no document kind.
            this._header.Subtitle = model.DocumentKind ?? "Document_List_Subtitle".Localize();

            // The selector is only detached from the layout, so later assignments such as
            // SelectionCommand still reach the field.
            if (model.HideFilterOptions)
            {
                this._layout.Children.Remove(this._optionsSelector);
            }

            // Items that are already loaded are bound at once, and an empty result reveals the
            // label at two button sizes high. Otherwise the list shows its refresh indicator until
            // the load event below.
            if (model.DocumentsLoaded)
            {
                this._listView.ItemsSource = model.Items;
                if (!model.Items.Any())
                {
                    this._emptyInfo.IsVisible = true;
                    this._emptyInfo.HeightRequest = 2 * AppConstants.ButtonSize;
                }
            }
            else
            {
                this.SetIsRefreshing(true);
            }

            // The handler is posted to the main thread before it touches controls. It rebinds the
            // items and stops the refresh indicator. Only when the filter is shown does it toggle
            // the empty label, setting its height to 0 when items exist.
            model.OnDocumentsLoaded += (sender, args) => Device.BeginInvokeOnMainThread(() =>
            {
                this._listView.ItemsSource = model.Items;

                this.SetIsRefreshing(false);

                if (!model.HideFilterOptions)
                {
                    this._emptyInfo.IsVisible = !model.Items.Any();
                    this._emptyInfo.HeightRequest = this._emptyInfo.IsVisible ? 2 * AppConstants.ButtonSize : 0;
                }
            });

            this._optionsSelector.SelectionCommand = model.SelectLanguageCommand;
        }

        /// <summary>
        /// Posts the change to the main thread, so callers on any thread can use it.
        /// </summary>
        private void SetIsRefreshing(bool refreshing)
        {
            Device.BeginInvokeOnMainThread(() => this._listView.IsRefreshing = refreshing);
        }
    }
}
