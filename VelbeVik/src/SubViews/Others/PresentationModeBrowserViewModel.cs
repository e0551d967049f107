/*
 * Backs the presentation-mode browser. On navigation it takes a LocalDocumentBO, builds a web view
 * source for its local path and restores the scroll position saved in IPresentationService. When
 * the service reports a pause, the model reads the browser's position through
 * GetScrollPositionFunc and saves it. The view subscribes to ScrollChanged to push positions into
 * its browser.
 */
using System;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Services.Document;
using VelbeVik.Utilities;
using VelbeVik.VmServices.Portfolio;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Others
{
    public class PresentationModeBrowserViewModel : ViewModelBase, INavigable
    {
        private readonly IDocumentSourceHelper _documentSourceHelper;
        private readonly IPresentationService _presentationService;

        private float _scrollPosition;

        public PresentationModeBrowserViewModel()
        {
            _documentSourceHelper = Resolver.Resolve<IDocumentSourceHelper>();
            _presentationService = Resolver.Resolve<IPresentationService>();
            
            // Registers this model as the service's pause callback, replacing any callback set on
            // it before.
            _presentationService.OnPresentationPaused = OnPresentationPaused;
        }

        //set from web view
        public Func<float> GetScrollPositionFunc;

        public UrlWebViewSource SourceUrl { get; set; }

        public float ScrollPosition
        {
            get => _scrollPosition;
            set
            {
                _scrollPosition = value;

                if (_scrollPosition != value)
                {
                    RaiseScrollChanged();
                    _presentationService.SetScrollPosition(value);
                }
            }
        }

        public LocalDocumentBO LocalDocument { get; set; }

        public event EventHandler ScrollChanged;

        private void RaiseScrollChanged()
        {
            ScrollChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Writes the backing field directly, bypassing the setter, so no ScrollChanged goes back
        /// to the view. Does nothing until a view has supplied the function.
        /// </summary>
        public void OnPresentationPaused()
        {
            if (GetScrollPositionFunc != null)
            {
                _scrollPosition = GetScrollPositionFunc();
                _presentationService.SetScrollPosition(ScrollPosition);
            }
        }

        public System.Threading.Tasks.Task OnNavigatedTo(object parameter)
        {
            // Any other parameter returns false and leaves the model unchanged.
            if (!(parameter is LocalDocumentBO localDocumentBo))
                return System.Threading.Tasks.Task.FromResult(false);
            
            LocalDocument = localDocumentBo;

            SourceUrl = _documentSourceHelper.OpenInWebView(
                localDocumentBo.LocalPath, 
                localDocumentBo.IsCreatedByUser);

            ScrollPosition = _presentationService.GetScrollPosition();

            // Raised explicitly so a bound view applies the restored position.
            RaiseScrollChanged();
            
            return System.Threading.Tasks.Task.FromResult(true);
        }
    }
}
