using System;
using System.Linq;
using Android.Content;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Microsoft.AppCenter.Analytics;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.PopOutMenu.Views;
using VelbeVik.Navigator;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.Contact;
using VelbeVik.Tests.FirstRun;
using Xamarin.Forms;
using Xunit;

namespace VelbeVik.Tests.Jobs
{
    public class ContactTests
    {
        /// <summary>
        /// For a user who is not signed in (GB): the menu's Contact lists the backend's entries for the
        /// country (the internal ones hidden) and reaches analytics; a mail button hands a mail to the mail app; the
        /// feedback form refuses an empty text and posts a filled one, with the content version, to the backend; the
        /// legal section's licence details open the contact details screen.
        /// </summary>
        [Fact]
        public void TheContactScreenListsTheBackendsContacts_MailsAndSendsFeedback()
        {
            using var host = AppSession.Start();
            int tracked = Analytics.Events.Count(e => e.Key == "Contact");

            var contact = host.OpenFromMenu<ContactInformationViewModel>("Main_ContactInfoButton_Title");
            Assert.Equal(new[] { "Customer Support UK", "Customer Support UK North" }, contact.CustomerSupportContactInfo.Select(i => i.ContactInfo.Lines.First()));
            Assert.Equal("Technical Service UK", contact.TechnicalServiceInfo.Single().ContactInfo.Lines.First());
            Assert.False(contact.IsInternalInfoVisible);
            Assert.True(Analytics.Events.Count(e => e.Key == "Contact") > tracked, "no analytics event");

            var mailButton = contact.CustomerSupportContactInfo.First().ContactActions.Single(a => a.Command == contact.SendEmailCommand);
            Assert.Equal("support.uk@company.example", mailButton.CommandParameter);
            Intent mail = host.Outgoing(() => mailButton.Command.Execute(mailButton.CommandParameter)).Single();
            Assert.Equal(Intent.ActionSend, mail.Action);
            Assert.Equal("message/rfc822", mail.Type);
            Assert.Equal("VelbeVik Request", mail.GetStringExtra(Intent.ExtraSubject));

            var feedbackButton = contact.FeedbackInfo.Single().ContactActions.Single();
            feedbackButton.Command.Execute(feedbackButton.CommandParameter);
            var form = host.PopOut<FeedbackFormPopOutContent>();
            var send = UserSteps.Find<TileButton2>(form, b => b.Text == "ContactInformation_Popup_Send".Localize());
            Assert.False(send.Command.CanExecute(null), "an empty feedback can be sent");
            string text = "More videos, please " + Guid.NewGuid().ToString("N");
            UserSteps.Find<Editor>(form).Text = text;
            send.Tap();
            host.Answer("FeedBackForm".Localize());
            var feedback = host.Kept("tickets/feedback").Single(t => (string)t["Details"] == text);
            Assert.Equal(("GB", "7"), ((string)feedback["Country"], (string)feedback["ContentVersion"]));

            contact.ShowLicenseDetailsCommand.Execute(null);
            host.Shows<ContactInformationDetailViewModel>();
            Assert.Equal(NavigationTypeKey.LicenseDetails, Resolver.Resolve<INavigator>().CurrentView);
        }
    }
}
