/*
 * Backs a modal in-app browser page. The Address property accepts only absolute http or https
 * URIs, and the top-bar label follows URIs pushed through the messenger. Commands share the page
 * by mail, open the label's URI in the device browser, or go back. The constructor resolves its
 * services, chooses an HTML or plain-text formatter from the mail manager's capability, puts the
 * rate and update-app request services to sleep, and subscribes to two messages. A BackClosePage
 * message runs only Cleanup. GoBackAsync runs Cleanup, then closes the modal, then resumes both
 * request services.
 */
using System;
using System.Text;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Download;
using VelbeVik.Services.Language;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Utilities;
using VelbeVik.VmServices.Rate;
using VelbeVik.VmServices.UpdateApp;
using Autofac;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Xamarin.Forms;

namespace VelbeVik.Pages.Browser
{
    public class BrowserPageViewModel : ViewModelBase, IGoBackViewModel
    {
        private readonly INavigator _navigator;
        private readonly IMessenger _messenger;
        private readonly IMailManager _mailManager;
        private readonly IDownloadService _downloadService;
        private readonly ITextFormatter _textFormatter;

        private string _address;
        private string _labelAddress;

        public BrowserPageViewModel()
        {
            _navigator = Resolver.Resolve<INavigator>();
            _messenger = Resolver.Resolve<IMessenger>();
            _mailManager = Resolver.Resolve<IMailManager>();
            _downloadService = Resolver.Resolve<IDownloadService>();
            // ShareAsync builds its line break and link with this formatter, so an HTML-capable
            // mail client gets markup and any other client gets plain text.
            _textFormatter = _mailManager.IsHtmlSupported ? new HtmlTextFormatter() : new PlainTextFormatter();
            // These OnSleep calls pair with the OnResume calls at the end of GoBackAsync.
            Resolver.Resolve<IRateRequestService>().OnSleep();
            Resolver.Resolve<IUpdateAppRequestService>().OnSleep();
            _messenger.Subscribe(this, MessageKeys.BackClosePage, m => Cleanup());
            // This channel only sets LabelAddress, never Address, so the URIs it carries skip
            // ValidateAddress.
            _messenger.Subscribe<string>(this, MessageKeys.MediaBrowserUpdateUriOnTopBar, (messenger, s) =>
            {
                UpdateUriOnTopBar(s);
            });
        }

        private void UpdateUriOnTopBar(string uri)
        {
            LabelAddress = uri;
        }

        public event EventHandler OnClosing;

        private void Cleanup()
        {
            // Unsubscribing first means a later BackClosePage message does not raise OnClosing a
            // second time.
            _messenger.Unsubscribe(this, MessageKeys.BackClosePage);
            OnClosing?.Invoke(this, EventArgs.Empty);
        }


        public event EventHandler AddressChanged;

        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                // A rejected value is not stored and AddressChanged is not raised. Instead an
                // alert is shown and the page closes through GoBackAsync.
                if (!ValidateAddress(value))
                {
                    ShowErrorPopup();
                    return;
                }
                Set(ref _address, value);
                // This event is raised after every accepted assignment, even when the new value
                // equals the stored one.
                AddressChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler LabelAddressChanged;

        public string LabelAddress
        {
            get
            {
                return _labelAddress;
            }
            set
            {
                // The value is stored without validation. OpenExternalBrowser checks it itself
                // before using it.
                _labelAddress = value;
                LabelAddressChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void ShowErrorPopup()
        {
            PopupManager.DisplayAlert("Browser_InvalidAddress_Title".Localize(), "Browser_InvalidAddress_Body".Localize(), "OK");
            GoBackAsync();
        }

        private bool ValidateAddress(string uri)
        {
            return Uri.TryCreate(uri, UriKind.Absolute, out Uri uriResult) &&
                   (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// CanExecute reads ShareAvailable, which is an auto-property and raises no change
        /// notification of its own.
        /// </summary>
        public DelegateCommand ShareCommand => new DelegateCommand(ShareAsync, () => ShareAvailable);
        public bool ShareAvailable { get; set; }

        private async void ShareAsync()
        {
            string documentTitle, subject;
            // If downloading the page or reading its title fails, fixed subject and title text is
            // used instead, so a mail is still composed.
            try { 
                var html = await _downloadService.GetRawAsync(Address);
                documentTitle = HtmlHelper.GetTitleFromHtml(html);
                subject = documentTitle;
            } catch {
                subject = "I want to share the following page with you.";
                documentTitle = "Hello";
            }

            StringBuilder sb = new StringBuilder();

            // The body is the title, then a formatter line break, then a link whose text and
            // target are both Address.
            sb.Append(documentTitle);
            sb.Append(_textFormatter.WriteLine());
            sb.Append(_textFormatter.CreateLink(Address, Address));

            await _mailManager.ComposeMail(null, null, subject, sb.ToString());
        }


        public DelegateCommand GoBackCommand => new DelegateCommand(GoBackAsync);

        private async void GoBackAsync()
        {
            // The order is: notify OnClosing listeners, close the modal, then resume the request
            // services paused in the constructor.
            Cleanup();
            await _navigator.CloseModal();
            Resolver.Resolve<IRateRequestService>().OnResume();
            Resolver.Resolve<IUpdateAppRequestService>().OnResume();
        }



        public DelegateCommand OpenExternalBrowserCommand => new DelegateCommand(OpenExternalBrowser, () => OpenInExternalAvailable);

        public bool OpenInExternalAvailable { get; set; }

        private void OpenExternalBrowser()
        {            
            // This opens the URI last shown in the top bar rather than Address. Values that do not
            // parse, or that start with "intent", are not opened.
            if (Uri.TryCreate(LabelAddress, UriKind.Absolute, out var uriResult) && !LabelAddress.StartsWith("intent"))
            {
                Device.OpenUri(uriResult);
            }
        }

    }

}
