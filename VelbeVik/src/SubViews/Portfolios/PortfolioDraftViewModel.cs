/*
 * Holds the state behind the portfolio draft form: localized default name and headline, the
 * validation rules the entries use, and the save and cancel commands. OnNavigatedTo picks the mode
 * from its parameter. A content list means a new portfolio is created and filled with those items.
 * A PortfolioContainer means that portfolio is edited. Any other parameter creates an empty new
 * portfolio. Saving goes through IPortfolioService and then navigates back one or two pages. The
 * soft input mode is switched to resize on arrival and back to adjust when the view disappears.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using VelbeVik.Base.EntryValidation;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using Sentry;

namespace VelbeVik.SubViews.Portfolios
{
    public class PortfolioDraftViewModel : ViewModelBase, INavigable
    {
        private readonly INavigator _navigator;
        private readonly IPortfolioService _portfolioService;
        private readonly IWindowSoftInputModeChanger _windowSoftInputModeChanger;

        private PortfolioContainer _editablePortfolio;

        // if true is some operation is running, prevent prevent multiple PopUps
        private bool _operating;

        public PortfolioDraftViewModel(INavigator navigator, IPortfolioService portfolioService,
            IWindowSoftInputModeChanger windowSoftInputModeChanger)
        {
            _navigator = navigator;
            _portfolioService = portfolioService;
            _windowSoftInputModeChanger = windowSoftInputModeChanger;

            SavePortfolioCommand = new DelegateCommand<PortfolioDraftItem>(async item => await SavePortfolioAction(item));
            CancelCommand = new DelegateCommand(async () => await CancelAction());

            // set default values
            Name = "Portfolio_Title".Localize();
            Headline = "Portfolio_Subtitle".Localize();

            // Both rules accept only text with at least one non-whitespace character, so null, ""
            // and "   " all fail.
            TitleValidationRule = new StringValidationRule("Portfolio_EmptyTitleError".Localize(),
                s => new ValidationResult { IsValid = !string.IsNullOrWhiteSpace(s) });

            SubtitleValidationRule = new StringValidationRule("Portfolio_EmptySubtitleError".Localize(),
                s => new ValidationResult { IsValid = !string.IsNullOrWhiteSpace(s) });
        }

        #region Properties

        public string Name { get; private set; }

        public string Headline { get; private set; }

        public IValidationRule<string> TitleValidationRule { get; }

        public IValidationRule<string> SubtitleValidationRule { get; }

        public List<PortfolioContentBO> Content { get; private set; }

        public PortfolioContainer EditablePortfolio
        {
            get => _editablePortfolio;
            private set
            {
                // A null value is ignored, so a parameter that is not a container keeps the
                // defaults or any earlier container.
                if (value == null)
                {
                    return;
                }

                _editablePortfolio = value;
                Headline = _editablePortfolio.Headline;
                Name = _editablePortfolio.Name;
            }
        }

        #endregion

        #region Commands

        public DelegateCommand SavePortfolioCommand { get; }

        public DelegateCommand CancelCommand { get; }

        #endregion

        #region Methods

        public Task OnNavigatedTo(object parameter)
        {
            // Both casts use as, so a parameter of another type leaves Content null and
            // EditablePortfolio unchanged.
            Content = parameter as List<PortfolioContentBO>;
            EditablePortfolio = parameter as PortfolioContainer;
            _windowSoftInputModeChanger.ChangeToResize();
            return Task.FromResult(true);
        }

        private async Task SavePortfolioAction(PortfolioDraftItem portfolioDraftItem)
        {
            // Once set, this flag makes any further save request return at once.
            if (_operating == true)
            {
                return;
            }

            _operating = true;

            // check if is create draft or edit
            if (EditablePortfolio?.Gid != null)
            {
                // In edit mode a blank name shows an alert instead of saving, but the navigation
                // back below still runs.
                if (String.IsNullOrWhiteSpace(portfolioDraftItem.Name))
                {
                    await PopupManager.DisplayAlert("MessageBox_EditPortfolioFolder_Title".Localize(),
                        "MessageBox_EditPortfolioFolder_Description".Localize(), "MessageBox_OK".Localize());
                }
                else
                {
                    await _portfolioService.EditPortfolioAsync(EditablePortfolio.Gid, portfolioDraftItem.Name, portfolioDraftItem.Headline);
                }
            }
            else
            {
                // In create mode Name is always replaced. A null or empty headline keeps the
                // current Headline, which is the localized default.
                Name = portfolioDraftItem.Name;
                if (!string.IsNullOrEmpty(portfolioDraftItem.Headline))
                {
                    Headline = portfolioDraftItem.Headline;
                }

                // Each content item is added to the new portfolio in list order, and each call is
                // awaited before the next one starts.
                var draftGid = await _portfolioService.CreatePortfolioAsync(Name, Headline);
                if (Content != null)
                {
                    foreach (var portfoliocontentBo in Content)
                    {
                        await _portfolioService.AddContentToPortfolioAsync(portfoliocontentBo, draftGid);
                    }
                }
                // Only the create path records this analytics action.
                GoogleAnalyticsGateway.TrackAction(Actions.MyPortfolioPortfolioCreated, "");
            }

            await _navigator.NavigateBack(IsNavigatedFromProduct() ? 2 : 1);
        }

        /// <summary>
        /// Content is set only when OnNavigatedTo received a content list, and that is what decides
        /// the two-page return.
        /// </summary>
        private bool IsNavigatedFromProduct()
        {
            return Content != null;
        }

        private async Task CancelAction()
        {
            await _navigator.NavigateBack();
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            // Reverses the ChangeToResize call made in OnNavigatedTo.
            _windowSoftInputModeChanger.ChangeToAdjust();
        }

        #endregion
    }
}
