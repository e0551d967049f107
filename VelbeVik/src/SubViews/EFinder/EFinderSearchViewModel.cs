/*
 * Runs distributor searches. Text changes from the shared FullTextSearchEventsHolder start
 * searches through IEFinderService; the results land in EFinders with a shop command each, and
 * listeners learn of them through the weakly held SourceChanged event. OnViewAppearing must run
 * first, because it resolves the holder that the text handler, OnBackAsync and the shop commands
 * all use. While a search runs, new requests only set a flag, and the running SearchAction starts
 * one more pass when it finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.EFinder;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.VmServices.Search;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelbeVik.SubViews.EFinder
{
    public class EFinderSearchViewModel : ViewModelBase, IBackable, INavigable
    {
        /// <summary>
        /// Set by every search request. The running search checks it to decide whether to run
        /// another pass.
        /// </summary>
        private bool _anotherSearchRequested;
        /// <summary>
        /// True while a SearchAction call owns the search; any later call only sets
        /// _anotherSearchRequested.
        /// </summary>
        private bool _searchRequested;
        private CancellationTokenSource _cancellationTokenSource;
        private readonly bool _emptySearch = true;
        private readonly object _syncObject = new object();
        private List<EFinderDto> _eFinders = new List<EFinderDto>();
        private FullTextSearchEventsHolder _fullTextSearchEvents;
        /// <summary>
        /// Set by LoadData after it replaces the results; SearchAction raises SourceChanged and
        /// clears it.
        /// </summary>
        private bool _isSourceChanged;
        /// <summary>
        /// False while a LoadData task is in flight. A search that starts then first cancels and
        /// replaces the token source.
        /// </summary>
        private bool _freeSearching = true;
        private bool _textValueChanged;
        private readonly IEFinderService _eFinderService;
        private readonly INavigator _navigator;
        private readonly IMessenger _messenger;

        public EFinderSearchViewModel(INavigator navigator, IEFinderService eFinderService, IMessenger messenger)
        {
            this._navigator = navigator;
            this._eFinderService = eFinderService;
            this._messenger = messenger;
            this._cancellationTokenSource = new CancellationTokenSource();
            // The lambda reads the token source each time it runs, so it uses whichever source
            // SearchAction last installed.
            this.ExecuteSearch = new DelegateCommand(() => this.SearchAction(this._cancellationTokenSource.Token));
        }

        private DelegateCommand ExecuteSearch { get; }

        public List<EFinderDto> EFinders
        {
            get => this._eFinders;
            set
            {
                this._eFinders = value;
                // Every assignment notifies listeners and passes IsEmptySearch(), which returns
                // the readonly _emptySearch field set to true.
                WeakEventManager.InvokeHandlers(nameof(this.SourceChanged), this, this.IsEmptySearch());
            }
        }

        public string TextToSearch { get; set; }

        /// <summary>
        /// Handling back navigation to view (back button was pressed)
        /// </summary>
        public Task OnBackAsync()
        {
            // Removing before adding leaves exactly one subscription. Shop commands unsubscribe
            // before opening the browser, so coming back here subscribes again.
            this._fullTextSearchEvents.TextEvent -= this.FullTextSearchEventsOnTextEvent;
            this._fullTextSearchEvents.TextEvent += this.FullTextSearchEventsOnTextEvent;

            return Task.FromResult(true);
        }

        public Task OnNavigatedTo(object parameter)
        {
            // LoadData starts before TextToSearch is set, and its task is returned so the caller
            // can await the first results. The messenger then passes the text on under
            // MessageKeys.EFinderSearch.
            var task = this.LoadData(parameter.ToString());

            this.TextToSearch = parameter as string;
            this._messenger.Send(MessageKeys.EFinderSearch, this.TextToSearch);

            return task;
        }

        private bool IsEmptySearch()
        {
            return this._emptySearch;
        }

        public event EventHandler<bool> SourceChanged
        {
            add => WeakEventManager.WeakSubscribe(value, nameof(this.SourceChanged));
            // Removal identifies the subscriber by the delegate's target.
            remove => WeakEventManager.Unsubscribe(value.Target, nameof(this.SourceChanged));
        }

        public override void OnViewAppearing()
        {
            // Resolves the shared holder each time the view appears and subscribes exactly once,
            // as OnBackAsync does.
            this._fullTextSearchEvents = Resolver.Resolve<FullTextSearchEventsHolder>();
            this._fullTextSearchEvents.TextEvent -= this.FullTextSearchEventsOnTextEvent;
            this._fullTextSearchEvents.TextEvent += this.FullTextSearchEventsOnTextEvent;
            base.OnViewAppearing();
        }

        private void FullTextSearchEventsOnTextEvent(object sender, EventArgs eventArgs)
        {
            //remove spaces from beginning of string
            var newValue = TrimStartWhiteSpacesFromString(((TextChangedEventArgs)eventArgs)?.NewTextValue);
            // Searches only when the cleaned text differs and is either longer than two characters
            // or shorter than the current text, so deleting always searches. Example: going from
            // "ab" to "abc" searches (length 3), and going from "abc" back to "ab" searches
            // because it is shorter.
            if (this.TextToSearch != newValue)
            {
                if ((newValue.Length > 2) || (newValue.Length < this.TextToSearch?.Length))
                {
                    this.TextToSearch = newValue;
                    this.ExecuteSearch?.Execute(null);
                }
            }
        }

        /// <summary>
        /// Drops leading spaces, collapses each run of spaces into one, and keeps a single trailing
        /// space; only ' ' counts. For example, "  a  b " gives "a b ", and null or empty input
        /// gives an empty string.
        /// </summary>
        private static string TrimStartWhiteSpacesFromString(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            var j = 0;
            var inputArray = input.ToCharArray();
            var flag = true;

            for (var i = 0; i < input.Length; i++)
            {
                var c = inputArray[i];
                if (c == ' ')
                {
                    if (flag)
                    {
                        continue;
                    }

                    inputArray[j++] = c;
                    flag = true;
                }
                else
                {
                    flag = false;
                    inputArray[j++] = c;
                }
            }

            return new string(inputArray, 0, j);
        }

        private async void SearchAction(CancellationToken cancellationToken)
        {
            // Always take search properties
            lock (this._syncObject)
            {
                this._anotherSearchRequested = true;
            }

            // if search request is just running, flag search reset to true and return
            if (this._searchRequested)
            {
                // The running search will see _anotherSearchRequested and run again, so this call
                // ends here.
                return;
            }

            lock (this._syncObject)
            {
                this._searchRequested = true;
            }

            // Drains the requests that have arrived so far; the 600 ms wait happens only when
            // _textValueChanged is set.
            while (this._anotherSearchRequested)
            {
                lock (this._syncObject)
                {
                    this._anotherSearchRequested = false;
                }

                if (this._textValueChanged)
                {
                    this._textValueChanged = false;
                    await Task.Delay(TimeSpan.FromMilliseconds(600));
                }
            }

            try
            {
                // A previous LoadData has not finished, so its token source is cancelled and
                // replaced, and this pass uses the new token.
                if (!this._freeSearching)
                {
                    this._cancellationTokenSource.Cancel();
                    this._cancellationTokenSource = new CancellationTokenSource();
                    cancellationToken = this._cancellationTokenSource.Token;
                }

                lock (this._syncObject)
                {
                    this._freeSearching = false;
                }

                // Task.Run unwraps the returned task, so the await ends when LoadData completes.
                // The token stops only work that has not yet started, which surfaces as
                // OperationCanceledException.
                await Task.Run( () =>
                {
                    string textToSearchCopy;

                    lock (this._syncObject)
                    {
                        textToSearchCopy = this.TextToSearch;
                    }

                    return this.LoadData(textToSearchCopy);
                }, cancellationToken);

                lock (this._syncObject)
                {
                    // SourceChanged is raised only when LoadData reported a source change;
                    // _searchRequested is cleared either way.
                    if (this._isSourceChanged)
                    {
                        WeakEventManager.InvokeHandlers(nameof(this.SourceChanged), this, this.IsEmptySearch());

                        this._isSourceChanged = false;
                    }

                    this._searchRequested = false;
                    this._freeSearching = true;
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
                lock (this._syncObject)
                {
                    this._searchRequested = false;
                    this._freeSearching = true;
                }
            }

            // A request that came in during this pass starts a new pass with the current token
            // source.
            if (this._anotherSearchRequested)
            {
                cancellationToken = this._cancellationTokenSource.Token;
                this.SearchAction(cancellationToken);
            }
        }

        public async Task LoadData(string searchText = null)
        {
            if (!string.IsNullOrEmpty(searchText))
            {
                // The text is sent as a single search term. A null result leaves the previous
                // results and _isSourceChanged unchanged.
                var result = await this._eFinderService.Search(new List<string> { searchText });
                if (result == null)
                {
                    return;
                }

                foreach (var eFinderDto in result)
                {
                    // Each command can run only when the item has a cart URL. Running it stops
                    // listening to search text before opening the browser, and OnBackAsync
                    // subscribes again later.
                    eFinderDto.ShopCommand = new DelegateCommand(() =>
                    {
                        this._fullTextSearchEvents.TextEvent -= this.FullTextSearchEventsOnTextEvent;
                        this._navigator.ShowBrowser(eFinderDto.CartURL, true);
                    }, () => !string.IsNullOrEmpty(eFinderDto.CartURL));
                }

                // Clear empties the old list instance before the setter swaps in the new one and
                // notifies listeners.
                this.EFinders?.Clear();
                this.EFinders = result.ToList();
            }
            else
            {
                this.EFinders?.Clear();
                this.EFinders = new List<EFinderDto>();
            }

            // Flags the change so SearchAction raises SourceChanged once more after the load.
            this._isSourceChanged = true;
        }
    }
}
