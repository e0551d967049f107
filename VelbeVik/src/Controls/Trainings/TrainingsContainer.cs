/*
 * Shows a list of trainings behind a loading overlay until the bound TrainingsViewModel raises
 * InitializeEnded, then fills the list, the language picker and the distributor checkbox from it.
 * The list header stacks a title bar and a two-column options row. Picker and checkbox changes are
 * written back to the view model, and its FilterChanged event rebuilds the item source. On small
 * screens each row holds one TrainingViewItem; otherwise items are paired so each row shows two. A
 * flag derived from the training count decides whether a centered info label is shown instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.DocumentationSection;
using VelbeVik.Models;
using VelbeVik.Services.Language;
using static VelbeVik.SubViews.InitialLoad.Views.LoadingContentView;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.Trainings;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using CheckBox = VelbeVik.Controls.BasicControls.CheckBox;
using Xamarin.Forms.Internals;

namespace VelbeVik.Controls.Trainings
{
    public class TrainingsContainer : TileButtonBase2
    {
        private readonly CustomConnectPicker _languagePicker;
        private readonly ColumnLayout _optionsContainer;
        private readonly ListView _positionListView;
        private readonly ProductTitleBar _toolsHeader;
        private readonly ExtendedLabel _noTrainingInfoLabel;
        private readonly CheckBox _distExtCheckBox;
        private readonly LoadingContentLayout _loadingContentLayout;
        /// <summary>
        /// Screen-size mode the current item source was built for; OnGoodLayout compares it with
        /// AppConstants.IsSmallScreen to know when rows must be rebuilt.
        /// </summary>
        private bool _isSmallScreen;
        /// <summary>
        /// Stays false until ContextOnInitializeEnded has run; until then layout gives the whole
        /// area to the loading overlay.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// True when the view model's trainings are null or empty; decides whether the info label
        /// is shown and centered.
        /// </summary>
        private bool _drawNoTrainingsInfo;

        public TrainingsContainer()
        {
            //Default
            BackgroundColor = Colors.BackgroundColor();

            _loadingContentLayout = new LoadingContentLayout();
            Children.Add(_loadingContentLayout);

            //Listfilters            
            _toolsHeader = new ProductTitleBar(true) {
                Title = "Trainings_Title".Localize(),
                TopSpacing = () => AppConstants.StandardSpace * 2,
                Margin = () => AppConstants.ContentMargin,
                BackgroundColor = Colors.BackgroundColor()
            };
            
            //Hints
            _noTrainingInfoLabel = new ExtendedLabel {FontStyle = FontStyleProvider.FSStandardSingleLine, TextColor = Colors.BaseTextColor(), Text = "Trainings_NoTrainings".Localize()};
            _distExtCheckBox = new CheckBox {Text = "Trainings_DistributorTraining".Localize(), IsVisible = true, IsEnabled = true, HorizontalOptions = LayoutOptions.Start};
            _distExtCheckBox.SelectionChanged += DistExtCheckBoxOnSelectionChanged;

            //Language picker
            _languagePicker = new CustomConnectPicker {HintText = "Search_Condition_Language".Localize()};
            // Removing before adding keeps this handler subscribed at most once.
            _languagePicker.OnSelectedIndexChanged -= LanguagePickerOnOnSelectedIndexChanged;
            _languagePicker.OnSelectedIndexChanged += LanguagePickerOnOnSelectedIndexChanged;
            // Two columns place the language picker and the checkbox side by side.
            _optionsContainer = new ColumnLayout 
            {
                BackgroundColor = Colors.BackgroundColor(),
                VerticalItemSpacing = () => AppConstants.StandardSpace * 3,
                HorizontalItemSpacing = () => AppConstants.StandardSpace * 3,
                MarginFunc = () => new Thickness(AppConstants.ContentMargin, AppConstants.ContentMargin, AppConstants.ContentMargin, AppConstants.ContentMargin),
                ColumnCount = 2
            };
            _optionsContainer.Children.Add(_languagePicker);         
            _optionsContainer.Children.Add(_distExtCheckBox);

            //List
            _positionListView = new PositionListView {
                Header = new TrainingsListHeader(new EmptyTileButton[] {_toolsHeader, _optionsContainer }),
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                HasUnevenRows = false,
                ItemTemplate = new DataTemplate(typeof(TrainingViewCell)),
                RowHeight = AppConstants.TrainingCellHeight,
                SelectionMode = ListViewSelectionMode.None,
                BackgroundColor = Colors.BackgroundColor()
            };

            _isSmallScreen = AppConstants.IsSmallScreen;
            Children.Add(_positionListView);
            Children.Add(_noTrainingInfoLabel);
        }

        private void LanguagePickerOnOnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (sender is SimplePicker picker)
            {
                if (BindingContext is TrainingsViewModel viewModel)
                {
                    // The picker's items are the trimmed language strings set in
                    // ContextOnInitializeEnded, so the selected item is cast to string.
                    viewModel.TargetLanguage = (string)picker.SelectedItem;
                }
            }
        }
        
        private void DistExtCheckBoxOnSelectionChanged(object sender, bool e)
        {
            if (BindingContext is TrainingsViewModel viewModel)
            {
                viewModel.ShowDistributorTrainingsOnly = _distExtCheckBox.Selected;
            }
        }

        protected override bool IsDrawable => false;

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Before initialization, only the overlay gets laid out, at the full size; the list
            // and label are left untouched.
            if (!_isInitialized)
            {
                _loadingContentLayout.Layout(new Rectangle(0, 0, width, height));
                return new Size(width, height);
            }
            
            // An empty rectangle collapses the overlay after initialization.
            _loadingContentLayout.Layout(new Rectangle());
            
            // If the screen mode changed since the last build, rows are rebuilt so they switch
            // between single items and pairs.
            if (AppConstants.IsSmallScreen != _isSmallScreen)
            {
                _isSmallScreen = AppConstants.IsSmallScreen;
                UpdateListViewItemSource();
            }

            if (_drawNoTrainingsInfo)
            {
                _noTrainingInfoLabel.IsVisible = true;
                var infoSize = _noTrainingInfoLabel.MeasureText(width, height);
                // Centers the label; e.g. width 400, height 800 and a 200x20 label give x = 100, y
                // = 390.
                _noTrainingInfoLabel.Layout(GetBounds(width / 2 - infoSize.Width / 2, height / 2 - infoSize.Height / 2, infoSize.Width, infoSize.Height));
            }
            else
            {
                _noTrainingInfoLabel.IsVisible = false;
                // Zero bounds keep the hidden label from taking any space.
                _noTrainingInfoLabel.Layout(GetBounds(0, 0, 0, 0));
            }
            
            _positionListView.Layout(GetBounds(0, 0, width, height));

            return new Size(width, height);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is TrainingsViewModel context))
            {
                return;
            }
            
            // Removing before adding avoids double subscriptions when the same view model is bound
            // again.
            context.InitializeEnded -= ContextOnInitializeEnded;
            context.FilterChanged -= OnFiltersChanged;
            context.CleanedUp -= OnCleanedUp;
            context.FilterChanged += OnFiltersChanged;
            context.CleanedUp += OnCleanedUp;
            context.InitializeEnded += ContextOnInitializeEnded;
        }

        private void ContextOnInitializeEnded(object sender, EventArgs args)
        {
            // The handler changes children and layout, so the work is posted to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (sender is TrainingsViewModel context)
                {
                    _loadingContentLayout.IsVisible = false;
                    Children.Remove(_loadingContentLayout);
                    
                    UpdateListViewItemSource();
                    // UpdateListViewItemSource posts its own work, so it runs after this block and
                    // sees this flag already set; the explicit MakeDirty and ForceLayout below
                    // cover the relayout.
                    _drawNoTrainingsInfo = context.Trainings == null || !context.Trainings.Any();
                    
                    var languages = context.AvailableLanguages?.Select(e => e.Key.Trim()).ToList();
                    if (languages != null)
                    {
                        // With fewer than two languages, the picker is removed and the title bar's
                        // bottom spacing shrinks; the Any check keeps this from running twice.
                        if (languages.Count < 2)
                        {
                            if (_optionsContainer.Children.Any(c => c == _languagePicker))
                            {
                                _optionsContainer.Children.Remove(_languagePicker);
                                _toolsHeader.BottomSpacing = () => AppConstants.StandardSpace;
                            }
                        }
                        
                        _languagePicker.ItemsSource = languages;
                        // FindIndex gives -1 when the user language is not in the list.
                        _languagePicker.SelectedIndex = languages.FindIndex(a => a == context.UserLanguage);
                    }
                    
                    _distExtCheckBox.Selected = context.IsDistributor;
                    _isInitialized = true;
                    // Forces a new layout pass so OnGoodLayout runs with _isInitialized true and
                    // drops the overlay.
                    MakeDirty();
                    ForceLayout();
                }
            });
        }

        private void OnFiltersChanged(object sender, EventArgs e)
        {
            UpdateListViewItemSource();
        }

        private void OnCleanedUp(object sender, EventArgs e)
        {
            // Detaches the picker and view-model handlers so a cleaned-up model no longer drives
            // this view.
            _languagePicker.OnSelectedIndexChanged -= LanguagePickerOnOnSelectedIndexChanged;

            if (BindingContext is TrainingsViewModel context)
            {
                context.FilterChanged -= OnFiltersChanged;
                context.CleanedUp -= OnCleanedUp;
            }
        }

        /// <summary>
        /// Pairs items in order, e.g. five items give (0,1), (2,3), (4,null); a null or empty list
        /// gives no pairs.
        /// </summary>
        private static IEnumerable<Tuple<TrainingViewItem, TrainingViewItem>> GenerateTrainingViewItemTuple(IList<TrainingViewItem> trainingViewItems)
        {
            if (trainingViewItems == null)
            {
                return Enumerable.Empty<Tuple<TrainingViewItem, TrainingViewItem>>();
            }
            
            var result = new List<Tuple<TrainingViewItem, TrainingViewItem>>();

            for (var i = 0; i < trainingViewItems.Count; i += 2)
            {
                result.Add(i + 1 < trainingViewItems.Count
                    ? new Tuple<TrainingViewItem, TrainingViewItem>(trainingViewItems[i], trainingViewItems[i + 1])
                    : new Tuple<TrainingViewItem, TrainingViewItem>(trainingViewItems[i], null));
            }

            return result;
        }

        private void UpdateListViewItemSource()
        {
            if (!(BindingContext is TrainingsViewModel context))
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                // Refreshing is bracketed by BeginRefresh and EndRefresh around the item-source
                // change.
                _positionListView.BeginRefresh();
                
                // All borders are reset first, so after a rebuild only the first row shows a top
                // border.
                context.Trainings?.ForEach((TrainingViewItem training) => training.DisplayTopBorder = false);
                
                if (AppConstants.IsSmallScreen)
                {
                    var item = context.Trainings?.FirstOrDefault();
                    if (item != null)
                        item.DisplayTopBorder = true;
                    
                    // Small screens bind the raw list, so each row gets one TrainingViewItem.
                    _positionListView.ItemsSource = context.Trainings;
                }
                else
                {
                    var productAlternativeItems = GenerateTrainingViewItemTuple(context.Trainings).ToList();
                    var tuple = productAlternativeItems.FirstOrDefault();
                    if (tuple != null)
                    {
                        // On wide screens both items of the first pair get the top border; the
                        // second may be null when only one training exists.
                        tuple.Item1.DisplayTopBorder = true;
                        if (tuple.Item2 != null)
                            tuple.Item2.DisplayTopBorder = true;
                    }
                    
                    _positionListView.ItemsSource = productAlternativeItems;
                }
                
                // Relayout happens only when the empty state flips, e.g. when a filter empties the
                // list and the info label must appear.
                var updateLayout = _drawNoTrainingsInfo;
                _drawNoTrainingsInfo = context.Trainings == null || !context.Trainings.Any();
                if (updateLayout != _drawNoTrainingsInfo)
                {
                    MakeDirty();
                    ForceLayout();
                }

                _positionListView.EndRefresh();
            });
        }
    }
}
