/*
 * Builds the data behind the contact screen. At construction it records a tracking event and then
 * reads the country info service's legacy flag. In legacy format it fills a single legacy item;
 * otherwise it fills per-category lists for customer support, technical service, superuser and
 * service desk. A feedback item is added in both cases. Each item carries ContactActions that pair
 * a localized label with one of this view model's commands and a parameter such as a number,
 * address or link, so the view only binds and invokes them. The form and dial commands open
 * pop-outs whose contexts call back into private handlers, which close the pop-out and then send
 * data or dial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using DRAVEVIO.DRASALIN.Common.Helper;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.PopOutMenu;
using VelbeVik.Controls.PopOutMenu.InflationStrategies;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Contact;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Network;
using VelbeVik.Services.Phone;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Settings;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.VmServices.Contact;
using VelbeVik.Navigator;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace VelbeVik.SubViews.Contact
{
    public class ContactInformationViewModel : ViewModelBase
    {
        #region Properties
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly ICountryInfoService _countryInfoService;
        private readonly IMailManager _mailManager;
        private readonly IPhoneService _phoneService;
        private readonly INavigator _navigator;
        private readonly IContactFormService _contactFormService;
        private readonly INetworkManager _networkManager;
        private readonly ITrackingService _trackingService;
        private readonly IAuthenticationManager _authenticationManager;

        /// <summary>
        /// Chooses which properties get filled. When true, only LegacyInfo and FeedbackInfo are
        /// assigned and the four category lists stay null; when false, LegacyInfo stays null.
        /// </summary>
        public bool LegacyFormat { get; set; }

        public ContactInformationViewModel(INavigator navigator, IUserCurrentSettings userCurrentSettings,
            ICountryInfoServiceFactory countryInfoService, IMailManager mailManager, IPhoneService phoneService,
            IContactFormService contactFormService, INetworkManager networkManager, ITrackingService trackingService, IAuthenticationManager authenticationManager)
        {
            _userCurrentSettings = userCurrentSettings;
            // The factory is asked once here, and the resulting service answers both the legacy
            // flag and every contact lookup.
            _countryInfoService = countryInfoService.GetCountryInfoService();
            _mailManager = mailManager;
            _phoneService = phoneService;
            _navigator = navigator;
            _contactFormService = contactFormService;
            _networkManager = networkManager;
            _trackingService = trackingService;
            _authenticationManager = authenticationManager;
            CanDialNumber = _phoneService.CanDialNumber();
            SendEmailCommand = new DelegateCommand<string>(SendEmailAction);
            // The can-execute delegate reads CanDialNumber each time it is queried, so the call
            // buttons follow that property rather than a value copied at creation.
            ShowDialNumberPopupCommand = new DelegateCommand<string>(ShowDialNumberPopupAction, number => CanDialNumber);
            OpenSkypeCommand = new DelegateCommand<string>(OpenSkypeAction);
            ShowLinkCommand = new DelegateCommand<string>(ShowLinkAction);
            ShowFormCommand = new DelegateCommand(ShowFormAction);
            ShowFeedbackFormCommand = new DelegateCommand(ShowFeedbackFormAction);
            ShowLicenseDetailsCommand = new DelegateCommand(async () => await ShowLicenseDetailsAction());
            // This must run after the commands above are assigned, because every ContactAction it
            // builds stores a reference to one of them; run earlier, the actions would hold null
            // commands.
            InitContactData();
        }

        private void InitContactData()
        {
            // Fires once per view model instance, since InitContactData is only called from the
            // constructor.
            _trackingService.TrackEvent(EventsToTrack.Contact.GetDescription());

            LegacyFormat = _countryInfoService.HasLegacyFormat;
            if (LegacyFormat)
            {
                InitLegacyData();
            }
            else
            {
                CustomerSupportContactInfo = CreateContact(ContactInfoCategory.CustomerSupport);
                TechnicalServiceInfo = CreateContact(ContactInfoCategory.TechnicalService);
                SuperuserContactInfo = CreateContact(ContactInfoCategory.Superuser);
                ServiceDeskContactInfo = CreateContact(ContactInfoCategory.ServiceDesk);
                // The feedback item has no phone or email, so its only action is the feedback form
                // button.
                FeedbackInfo = new[]
                {
                    new ContactInformationItem
                    {
                        ContactInfo = new ContactInfo {Lines = GetFeedbackText()},
                        Icon = SvgImageProvider.FeedbackIconSource,
                        ContactActions =
                            new List<ContactAction>
                            {
                                GetFeedbackFormAction(
                                    "ContactInformation_FillFeedback_Button".LocalizePerBusinessStream())
                            }
                    }
                };
            }
        }

        /// <summary>
        /// Returns one item per ContactData the service gives for this category and the user's
        /// country, or an empty list if there are none. All items in a category share one icon.
        /// </summary>
        private IEnumerable<ContactInformationItem> CreateContact(ContactInfoCategory category)
        {
            var contactInfos = _countryInfoService.GetContactInfo(category, _userCurrentSettings.Country);
            var items = new List<ContactInformationItem>();
            foreach (var contactInfo in contactInfos)
            {
                var contactActions = CreateContactActions(contactInfo);
                // A service desk entry also offers the service desk form.
                if (category == ContactInfoCategory.ServiceDesk)
                {
                    // The form button is appended after the other actions, so it is listed last;
                    // an entry with a phone number and an email gets Call, Email, then the form.
                    contactActions = contactActions.Concat(new[] { GetServiceDeskFormAction("SupportForm_Popup_Title".Localize()) });
                }
                // Only Lines, EmailAddress and PhoneNumber are copied into the displayed
                // ContactInfo; URL fields reach the item only through its actions.
                var item = new ContactInformationItem
                {
                    ContactInfo = new ContactInfo
                    {
                        Lines = contactInfo.Lines,
                        EmailAddress = contactInfo.EmailAddress,
                        PhoneNumber = contactInfo.PhoneNumber
                    },
                    ContactActions = contactActions,
                    Icon = ChooseIconForCategory(category)
                };
                items.Add(item);
            }
            return items;
        }

        /// <summary>
        /// Unknown categories fall back to the superuser icon.
        /// </summary>
        private static ImageProxy ChooseIconForCategory(ContactInfoCategory category)
        {
            switch (category)
            {
                case ContactInfoCategory.CustomerSupport:
                    return SvgImageProvider.CustomerSupportIconSource;
                case ContactInfoCategory.TechnicalService:
                    return SvgImageProvider.TechnicalServiceIconSource;
                case ContactInfoCategory.Superuser:
                    return SvgImageProvider.SuperuserIconSource;
                case ContactInfoCategory.ServiceDesk:
                    return SvgImageProvider.ServicedeskIconSource;
                default:
                    return SvgImageProvider.SuperuserIconSource;
            }
        }

        /// <summary>
        /// Fields that are null, empty or only whitespace count as absent. The list keeps a fixed
        /// order: call, email, then browser buttons for ContactUrl and MyISAddress. For example, a
        /// PhoneNumber of "  " with an email set yields only the Email action.
        /// </summary>
        private IEnumerable<ContactAction> CreateContactActions(ContactData contact)
        {
            var result = new List<ContactAction>();
            if (!string.IsNullOrWhiteSpace(contact.PhoneNumber))
            {
                result.Add(GetCallAction(contact.PhoneNumber));
            }
            if (!string.IsNullOrWhiteSpace(contact.EmailAddress))
            {
                result.Add(GetEmailAction(contact.EmailAddress));
            }
            if (!string.IsNullOrWhiteSpace(contact.SkypeContact))
            {
                GetSkypeAction(contact.SkypeContact);
            }
            if (!string.IsNullOrWhiteSpace(contact.ContactUrl))
            {
                result.Add(GetBrowserAction(contact.ContactUrl, "ContactInformation_Call_Button".Localize()));
            }
            if (!string.IsNullOrWhiteSpace(contact.MyISAddress))
            {
                result.Add(GetBrowserAction(contact.MyISAddress, "ContactInformation_MyIS_Button".Localize()));
            }
            return result;
        }

        /// <summary>
        /// Legacy mode shows a single support item whose actions come only from its phone number
        /// and email, followed by the same feedback item as the non-legacy path.
        /// </summary>
        private void InitLegacyData()
        {
            var info = _countryInfoService.GetLegacyContactInfo(_userCurrentSettings.Country, false);
            var contactActions = new List<ContactAction>();
            if (!string.IsNullOrWhiteSpace(info.PhoneNumber))
            {
                contactActions.Add(GetCallAction(info.PhoneNumber));
            }
            if (!string.IsNullOrWhiteSpace(info.EmailAddress))
            {
                contactActions.Add(GetEmailAction(info.EmailAddress));
            }

            LegacyInfo = new[]
            {
                new ContactInformationItem
                {
                    // The legacy info object is shown as returned rather than copied field by
                    // field as in CreateContact.
                    ContactInfo = info,
                    ContactActions = contactActions,
                    Icon = SvgImageProvider.SupportIconSource
                }
            };

            FeedbackInfo = new[]
            {
                new ContactInformationItem
                {
                    ContactInfo = new ContactInfo { Lines = GetFeedbackText() },
                    Icon = SvgImageProvider.FeedbackIconSource,
                    ContactActions =
                        new List<ContactAction>
                        {
                            GetFeedbackFormAction("ContactInformation_FillFeedback_Button".LocalizePerBusinessStream())
                        }
                }
            };
        }

        public bool CanDialNumber { get; set; }

        /// <summary>
        /// Reads the authentication manager on every get, so it reflects the current login state.
        /// </summary>
        public bool IsInternalInfoVisible => _authenticationManager.IsInternalUserLoggedIn;

        #region Commands

        public DelegateCommand ShowFeedbackFormCommand { get; }

        /// <summary>
        /// When offline, CheckConnection shows an alert and no form opens. When a form is filled
        /// in, it reaches SendFeedbackFormAction through the context's FormFilledCommand.
        /// </summary>
        private async void ShowFeedbackFormAction()
        {
            if (!await CheckConnection())
            {
                return;
            }

            var formContext = CreateFeedbackFormContext();

            await PopupManager.DisplayPopOut<FeedbackFormContext, FullscreenInflationStrategy>(formContext);
        }

        public DelegateCommand<string> ShowLinkCommand { get; }

        private async void ShowLinkAction(string link)
        {
            await _navigator.ShowBrowser(link, true);
        }

        public DelegateCommand ShowFormCommand { get; }

        /// <summary>
        /// Same connectivity gate as the feedback form; a submitted form ends in
        /// SendServiceDeskFormAction.
        /// </summary>
        private async void ShowFormAction()
        {
            if (!await CheckConnection())
            {
                return;
            }

            var formContext = CreateSupportFormContext();

            await PopupManager.DisplayPopOut<SupportFormContext, FullscreenInflationStrategy>(formContext);
        }

        public DelegateCommand OpenSkypeCommand { get; }

        private void OpenSkypeAction(string contact)
        {
            // Builds a skype URI that opens a chat; for contact "abc" it opens "skype:abc?chat".
            Device.OpenUri(new Uri("skype:" + contact + "?chat"));
        }

        public DelegateCommand SendEmailCommand { get; }

        private async void SendEmailAction(string address)
        {
            // Opens a mail draft with one recipient and a fixed subject.
            await _mailManager.ComposeMail(new[] { address }, null, "VelbeVik Request");
        }

        public DelegateCommand ShowDialNumberPopupCommand { get; }

        /// <summary>
        /// No dialing happens here. The pop-out shows the number, and only its ConfirmCommand leads
        /// to DialNumberAction.
        /// </summary>
        private async void ShowDialNumberPopupAction(string number)
        {
            var popOutContext = CreateDialNumberPopoutContext(number);

            await PopupManager.DisplayPopOut<DialNumberPopOutContext, FullscreenInflationStrategy>(popOutContext);
        }

        public DelegateCommand ShowLicenseDetailsCommand { get; }

        private async Task ShowLicenseDetailsAction()
        {
            await _navigator.ShowView(NavigationTypeKey.LicenseDetails, null, true, true, false, false);
        }

        #endregion
        /// <summary>
        /// Assigned once during construction; which ones are non-null depends on LegacyFormat.
        /// </summary>
        public IEnumerable<ContactInformationItem> CustomerSupportContactInfo { get; set; }

        public IEnumerable<ContactInformationItem> FeedbackInfo { get; set; }

        public IEnumerable<ContactInformationItem> ServiceDeskContactInfo { get; set; }
        public IEnumerable<ContactInformationItem> SuperuserContactInfo { get; set; }

        public IEnumerable<ContactInformationItem> TechnicalServiceInfo { get; set; }

        public IEnumerable<ContactInformationItem> LegacyInfo { get; set; }

        /// <summary>
        /// These helpers reuse the view model's command instances, so actions of one kind differ
        /// only in CommandParameter and label. The form actions carry no parameter.
        /// </summary>
        private ContactAction GetFeedbackFormAction(string name)
        {
            return new ContactAction { Name = name, Command = ShowFeedbackFormCommand };
        }

        private ContactAction GetServiceDeskFormAction(string name)
        {
            return new ContactAction { Name = name, Command = ShowFormCommand };
        }

        private ContactAction GetBrowserAction(string link, string name)
        {
            return new ContactAction { Command = ShowLinkCommand, CommandParameter = link, Name = name };
        }

        private ContactAction GetSkypeAction(string contact)
        {
            return new ContactAction
                { Command = OpenSkypeCommand, CommandParameter = contact, Name = "ContactInformation_Skype_Button".Localize() };
        }

        private ContactAction GetEmailAction(string emailAddress)
        {
            return new ContactAction
            {
                Command = SendEmailCommand,
                CommandParameter = emailAddress,
                Name = "ContactInformation_Email_Button".Localize()
            };
        }

        private ContactAction GetCallAction(string phoneNumber)
        {
            return new ContactAction
            {
                Command = ShowDialNumberPopupCommand,
                CommandParameter = phoneNumber,
                Name = "ContactInformation_Call_Button".Localize()
            };
        }

        /// <summary>
        /// Each pop-out gets a fresh context whose CloseCommand goes to DismissPopup.
        /// </summary>
        private FeedbackFormContext CreateFeedbackFormContext()
        {
            return new FeedbackFormContext
            {
                CloseCommand = new DelegateCommand(DismissPopup),
                FormFilledCommand = new DelegateCommand<ContactFormData>(SendFeedbackFormAction),
            };
        }

        private SupportFormContext CreateSupportFormContext()
        {
            return new SupportFormContext
            {
                CloseCommand = new DelegateCommand(DismissPopup),
                FormFilledCommand = new DelegateCommand<ContactFormData>(SendServiceDeskFormAction)
            };
        }

        private DialNumberPopOutContext CreateDialNumberPopoutContext(string number)
        {
            return new DialNumberPopOutContext
            {
                CloseCommand = new DelegateCommand(DismissPopup),
                ConfirmCommand = new DelegateCommand<string>(DialNumberAction),
                PhoneNumber = number,
            };
        }

        /// <summary>
        /// The form is closed before sending, so the result alert shows on its own. The email is
        /// copied only when the user allowed contact. The success alert appears only after
        /// SendFeedback completes, and any exception from sending or from that alert is turned into
        /// the generic error alert.
        /// </summary>
        private async void SendFeedbackFormAction(ContactFormData submittedData)
        {
            DismissPopup();
            var messagePragma = _contactFormService.CreateContactForm();
            {
                messagePragma.Summary = submittedData.Details;
                messagePragma.Details = submittedData.Details;
                messagePragma.AllowedForContact = submittedData.AllowForContact;
                if (messagePragma.AllowedForContact)
                {
                    messagePragma.Email = submittedData.Email;
                }
            }

            try
            {
                await _contactFormService.SendFeedback(messagePragma);
                await PopupManager.DisplayAlert("FeedBackForm".Localize(),
                    "Contact_FeedBackSentSuccessfully".Localize(), "OK");
            }
            catch (Exception)
            {
                await PopupManager.DisplayErrorAlert("Exception_Unhandled_StandardMessage".Localize());
            }
        }

        /// <summary>
        /// Only the summary and details go into the ticket; no email or contact permission is set.
        /// Failures are handled as in SendFeedbackFormAction.
        /// </summary>
        private async void SendServiceDeskFormAction(ContactFormData submittedData)
        {
            DismissPopup();
            var messagePragma = _contactFormService.CreateContactForm();
            {
                messagePragma.Summary = submittedData.Summary;
                messagePragma.Details = submittedData.Details;
            }

            try
            {
                await _contactFormService.SendServiceDeskTicket(messagePragma);
                await PopupManager.DisplayAlert("ServiceDeskTicket".Localize(),
                    "Contact_ServiceDeskTicketSentSuccessfully".Localize(), "OK");
            }
            catch (Exception)
            {
                await PopupManager.DisplayErrorAlert("Exception_Unhandled_StandardMessage".Localize());
            }
        }

        private void DialNumberAction(string number)
        {
            // The number is sanitized only at dial time; the pop-out keeps showing the number as
            // it was given.
            var numberToDial = PhoneHelper.SanitizeNumber(number);
            _phoneService.DialNumber(numberToDial);
            DismissPopup();
        }

        /// <summary>
        /// All close commands and submit handlers route through here.
        /// </summary>
        private void DismissPopup()
        {
            PopupManager.CloseNotification();
        }

        /// <summary>
        /// Reads IsConnected once. When offline it awaits the offline alert and returns false, so
        /// the caller stops before building a form.
        /// </summary>
        private async Task<bool> CheckConnection()
        {
            if (!_networkManager.IsConnected)
            {
                await PopupManager.DisplayAlert("MessageBox_NotOnlineTitle".Localize(),
                    "MessageBox_NotOnlineContent".Localize(),
                    "MessageBox_NotOnlineOkButton".Localize());
                return false;
            }
            return true;
        }

        /// <summary>
        /// One localized line, shared by the legacy and non-legacy feedback items.
        /// </summary>
        private IEnumerable<string> GetFeedbackText()
        {
            return new List<string>
            {
                "Settings_Contact_SendFeedback_Description".Localize()
            };
        }
        #endregion
    }
}
