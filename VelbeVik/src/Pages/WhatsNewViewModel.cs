/*
 * View model for the what's-new screen, which gets its services from the resolver. Appearing marks
 * the news as seen, and OK also marks it hidden. Both OK and Read Later then resolve the initial
 * presentation mode for the current branch and switch the app into that mode.
 */
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.WhatsNew;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using System.Threading.Tasks;

namespace VelbeVik.Pages
{
    public class WhatsNewViewModel : ViewModelBase
    {
        private readonly IWhatsNewService _whatsNewService;
        private readonly INavigator _navigator;
        private readonly IApplicationModeResolver _modeResolver;
        private readonly BranchService _branchService;

        public WhatsNewViewModel()
        {
            this._whatsNewService = Resolver.Resolve<IWhatsNewService>();
            this._navigator = Resolver.Resolve<INavigator>();
            this._modeResolver = Resolver.Resolve<IApplicationModeResolver>();
            this._branchService = Resolver.Resolve<BranchService>();

            OkCommand = new DelegateCommand(async () => await OkAction());
            ReadLaterCommand = new DelegateCommand(async () => await ReadLaterAction());
        }

        /// <summary>
        /// Guarded by _syncObject; it is true while ChangeAppMode is running.
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// Because this is async void, the view does not wait for MarkAsSeen to finish.
        /// </summary>
        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();
            await _whatsNewService.MarkAsSeen();
        }

        public bool IsSeen()
        {
            return this._whatsNewService.IsSeen();
        }

        public DelegateCommand OkCommand { get; }
        private async Task OkAction()
        {
            await this._whatsNewService.MarkAsHidden();
            await ChangeAppMode();
        }

        public DelegateCommand ReadLaterCommand { get; }
        private async Task ReadLaterAction()
        {
            await ChangeAppMode();
        }

        private async Task ChangeAppMode()
        {
            // A lock cannot span an await, so the flag is checked and set under the lock and the
            // awaited work runs outside it. A second tap while busy simply returns.
            lock (this._syncObject)
            {
                if (this._isBusy)
                {
                    return;
                }

                this._isBusy = true;
            }

            PresentationMode appmode = await this._modeResolver.ResolveInitialMode(this._branchService.GetBranchName());
            await this._navigator.ChangeApplicationMode(appmode);

            // The flag is cleared only after the mode change completes, so a tap during navigation
            // is ignored.
            lock (this._syncObject)
            {
                this._isBusy = false;
            }
        }

        private object _syncObject = new object();
    }
}
