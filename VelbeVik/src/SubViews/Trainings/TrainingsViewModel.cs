/*
 * Loads the trainings on a worker thread each time the view appears, turns them into view items,
 * and keeps the full list for filtering. The search text stored by OnNavigatedTo decides between
 * loading everything and a full-text search. Trainings is the filtered subset: by language
 * (TargetLanguage) and by a Distributor tag (ShowDistributorTrainingsOnly). Each filter change
 * refilters at once and raises FilterChanged. InitializeEnded marks the end of loading and
 * CleanedUp the view disappearing, so the view reads Trainings and AvailableLanguages after those
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Training;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Utilities.Messaging;

namespace VelbeVik.SubViews.Trainings
{
    /// <summary>
    /// Trainings list: loads the trainings (all, or those matching the search text) once the view
    /// appears and filters them by language and, optionally, to distributor trainings.
    /// </summary>
    public class TrainingsViewModel : ViewModelBase, INavigable
    {
        private readonly ITrainingViewItemFactory _trainingViewItemFactory;
        /// <summary>
        /// The unfiltered list from the last load; Filter always starts from it.
        /// </summary>
        private IList<TrainingViewItem> _allTrainings = new List<TrainingViewItem>();
        private string _searchText;
        /// <summary>
        /// Null or empty means no language filter, so every training is shown.
        /// </summary>
        private string _targetLanguage;
        /// <summary>
        /// Starts equal to the user profile's distributor key, so distributors first see only
        /// distributor trainings.
        /// </summary>
        private bool _showDistributorTrainingsOnly;

        public TrainingsViewModel(ITrainingViewItemFactory trainingViewItemFactory, IUserCurrentSettings userCurrentSettings, IUserProfileService userProfileService,
            IUnitOfWorkFactory unitOfWorkFactory, IPopupManager popupManager) : base(unitOfWorkFactory, popupManager)
        {
            _trainingViewItemFactory = trainingViewItemFactory;
            UserLanguage = userCurrentSettings.Language;
            IsDistributor = userProfileService.GetDistributorKey();
            _showDistributorTrainingsOnly = IsDistributor;
        }

        public event EventHandler InitializeEnded;
        public event EventHandler FilterChanged;
        public event EventHandler CleanedUp;

        public IList<TrainingViewItem> Trainings { get; private set; } = new List<TrainingViewItem>();

        /// <summary>
        /// The trainings grouped by their language code.
        /// </summary>
        public IList<IGrouping<string, TrainingViewItem>> AvailableLanguages { get; private set; }

        public string UserLanguage { get; }

        public bool IsDistributor { get; }

        public string TargetLanguage
        {
            get => _targetLanguage;
            set
            {
                // Refilters even when the value does not change, and each call raises
                // FilterChanged.
                _targetLanguage = value;
                ApplyFilter();
            }
        }

        public bool ShowDistributorTrainingsOnly
        {
            get => _showDistributorTrainingsOnly;
            set
            {
                _showDistributorTrainingsOnly = value;
                ApplyFilter();
            }
        }

        public Task OnNavigatedTo(object parameter)
        {
            // Any other parameter, or null, leaves the text null, so the next load reads all
            // trainings.
            _searchText = (parameter as TrainingsNavigationParameter)?.SearchText;
            return Task.FromResult(true);
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            // Everything below runs on a thread pool thread. InitializeEnded is therefore raised
            // there, not on the UI thread.
            Task.Run(async () =>
            {
                // The list ends loading even when reading the trainings fails; it then stays empty.
                try
                {
                    IEnumerable<TrainingItem> items;
                    using (var unitOfWork = UnitOfWorkFactory.Create())
                    {
                        var repository = new TrainingItemRepository(unitOfWork);
                        // Blank or whitespace-only text counts as no search and loads everything.
                        items = string.IsNullOrWhiteSpace(_searchText)
                            ? await repository.GetAll()
                            : repository.FindTrainingsFullText(_searchText);
                        _allTrainings = items.Select(_trainingViewItemFactory.CreateTrainingViewItem).ToList();
                    }

                    // Trainings with no language code are grouped under an empty key, so they
                    // still appear in the groups.
                    AvailableLanguages = _allTrainings.GroupBy(t => t.Item.LanguageCode ?? string.Empty).ToList();
                    // The user's language is the first filter when trainings exist in it.
                    if (_targetLanguage == null && AvailableLanguages.Any(g => g.Key.Trim() == UserLanguage))
                    {
                        // The field is set directly, not through TargetLanguage, so no
                        // FilterChanged is raised during loading. Because this only happens while
                        // the field is still null, a language chosen earlier is kept when the view
                        // appears again. The key is trimmed, so a group key of "de " matches a
                        // user language "de".
                        _targetLanguage = UserLanguage;
                    }
                    Trainings = Filter();
                }
                finally
                {
                    InitializeEnded?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            CleanedUp?.Invoke(this, EventArgs.Empty);
        }

        private void ApplyFilter()
        {
            Trainings = Filter();
            FilterChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Distributor trainings are those tagged as such.
        /// </summary>
        private IList<TrainingViewItem> Filter()
        {
            // Both codes are compared after trimming. The tag test is a case-insensitive substring
            // search, so Tags of "Sales, DISTRIBUTOR" passes. When both flags are off, the result
            // is a copy of the full list.
            return _allTrainings
                .Where(t => string.IsNullOrEmpty(_targetLanguage) || (t.Item.LanguageCode ?? string.Empty).Trim() == _targetLanguage)
                .Where(t => !_showDistributorTrainingsOnly || (t.Item.Tags ?? string.Empty).IndexOf("Distributor", StringComparison.OrdinalIgnoreCase) >= 0)
                .ToList();
        }
    }
}
