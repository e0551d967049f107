/*
 * Runs one app session end to end against the backend: Settings is checked and used to download a
 * new country and language, then a signed-in user sends a service-desk ticket, and finally the
 * profile is removed. The host, the navigator and the services fetched through Resolver carry
 * state from step to step. Each action is followed by host.RunUntil, host.Shows or host.Answer,
 * which run the app until its asynchronous work or dialog appears. The order matters: the ticket's
 * expected country, FR, holds only because the FR download ran before it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.PopOutMenu.Views;
using VelbeVik.Navigator;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Label;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.UserProfile;
using VelbeVik.SubViews.Contact;
using VelbeVik.SubViews.Dashboard.StandardDashboard;
using VelbeVik.SubViews.Settings;
using VelbeVik.Tests.FirstRun;
using Xamarin.Forms;
using Xunit;

namespace VelbeVik.Tests.Jobs
{
    public class SettingsTests
    {
        /// <summary>
        /// Settings shows the app's version, the content's version and dates, the download
        /// size, the backend's countries and the automatic update; "Change" with the same country and language downloads
        /// nothing, with France and French it downloads that pair and returns to the dashboard. Signed in there as an
        /// internal user, Contact shows the backend's entries for every country (France has none of its own) with the
        /// service desk, whose form refuses an empty summary and posts a filled one; Settings' "remove profile" empties
        /// the user's profile.
        /// </summary>
        [Fact]
        public void ChangingTheCountryDownloadsThePair_ThenAnInternalUserReachesTheServiceDesk()
        {
            using var host = AppSession.Start();
            var navigator = Resolver.Resolve<INavigator>();
            var settings = host.OpenFromMenu<SettingsViewModel>(NavigationTypeKey.GoToSettings);
            // The command becomes executable only once the download size is known; RunUntil
            // returns false if that takes longer than 30 seconds.
            Assert.True(host.RunUntil(() => settings.ChooseLocalizationCommand.CanExecute(null), TimeSpan.FromSeconds(30)), "no download size");
            Assert.Equal("1.0", settings.AppVersion);
            // The downloaded content's version and date (the backend's version.json), and when it was downloaded.
            Assert.Equal("7", settings.ContentVersionText);
            // The expected text is the version date in the short general "g" pattern of the
            // default UI culture, so it follows whatever culture the session runs in.
            Assert.Equal(DateTime.Parse("2026-12-01T00:00:00Z", CultureInfo.InvariantCulture).ToString("g", CultureInfo.DefaultThreadCurrentUICulture),
                settings.ContentLastUpdatedText);
            // Any text other than the localized "never" shows that a download time was recorded.
            Assert.NotEqual("Settings_LastUpdate_Never".Localize(), settings.LastUpdateText);
            Assert.NotEmpty(settings.UpdateSize);
            Assert.Equal(new[] { "DE", "GB", "FR", "GP", "US", "MX" }, settings.AvailableCountries.Select(c => c.CountryCode));
            Assert.True(settings.AutomaticUpdateIsSelected);
            Assert.Contains("Global", settings.ServerSourcePickerSource);

            // The command reads the image quality through this delegate; returning the current one
            // leaves the quality as it is.
            settings.ChangedImageQuality = () => settings.CurrentImageQuality;
            settings.ChooseLocalizationCommand.Execute(null);
            // This check passes only if two seconds go by without the download view opening,
            // because the chosen pair is the one already stored.
            Assert.False(host.RunUntil(() => navigator.CurrentView == NavigationTypeKey.ContentDownloadView, TimeSpan.FromSeconds(2)), "the same pair is downloaded");

            settings.OnCountryLanguageChanged("FR", "fr");
            Assert.True(host.RunUntil(() => settings.ChooseLocalizationCommand.CanExecute(null), TimeSpan.FromSeconds(30)), "no download size for FR");
            settings.ChooseLocalizationCommand.Execute(null);
            // Waiting for the dashboard also waits for the FR download to finish.
            host.Shows<StandardDashboardViewModel>(60);
            var user = Resolver.Resolve<IUserCurrentSettings>();
            Assert.Equal(("FR", "fr"), (user.Country, user.Language));
            // The unit of work is disposed inside the task, before the labels are checked; every
            // stored label must now be French.
            Assert.All(host.Wait(Task.Run(async () =>
            {
                using (var uow = Resolver.Resolve<IUnitOfWorkFactory>().Create())
                {
                    return await new Repository<LocalizedLabel>(uow).GetAll();
                }
            })), label => Assert.Equal("fr", label.Language));

            host.SignIn("anna", "anna");
            var contact = host.OpenFromMenu<ContactInformationViewModel>("Main_ContactInfoButton_Title");
            Assert.Equal("Customer Support", contact.CustomerSupportContactInfo.Single().ContactInfo.Lines.First());
            Assert.True(contact.IsInternalInfoVisible);
            var serviceDesk = contact.ServiceDeskContactInfo.Single();
            Assert.Equal("servicedesk@company.example", serviceDesk.ContactInfo.EmailAddress);
            // The form's button is the action whose command is ShowFormCommand, and it is run with
            // its own parameter, as a tap on it would do.
            var formButton = serviceDesk.ContactActions.Single(a => a.Command == contact.ShowFormCommand);
            formButton.Command.Execute(formButton.CommandParameter);
            var form = host.PopOut<SupportFormPopOutContent>();
            var send = UserSteps.Find<TileButton2>(form, b => b.Text == "ContactInformation_Popup_Send".Localize());
            // Only the details are filled in, so Send must stay disabled while the summary is
            // empty.
            UserSteps.Find<Editor>(form).Text = "The catalogue does not print.";
            Assert.False(send.Command.CanExecute(null), "an empty summary can be sent");
            // The GUID makes the summary unique, so this ticket can be picked out from others the
            // backend has kept.
            string summary = "Printing " + Guid.NewGuid().ToString("N");
            UserSteps.Find<Entry>(form).Text = summary;
            send.Tap();
            host.Answer("ServiceDeskTicket".Localize());
            var ticket = host.Kept("tickets/serviceDesk").Single(t => (string)t["Summary"] == summary);
            Assert.Equal("The catalogue does not print.", (string)ticket["Details"]);
            // The ticket carries the country chosen earlier in the test.
            Assert.Equal("FR", (string)ticket["Country"]);

            var profiles = Resolver.Resolve<IUserProfileService>();
            var profile = profiles.GetCurrentProfile();
            // An industry is saved first so that the removal has something to clear.
            profile.SelectedIndustryKeys = new[] { "IndustriesBuildings" }.ToList();
            host.Wait(profiles.SaveProfile(profile));
            // Settings is opened again to get a fresh view model after the sign-in.
            settings = host.OpenFromMenu<SettingsViewModel>(NavigationTypeKey.GoToSettings);
            settings.RemoveProfileSettingsCommand.Execute(null);
            // The confirmation is answered Yes, and then the success message is dismissed.
            host.Answer("Settings_Succes_RemoveProfileSettingQuestionTitle".Localize(), "MessageBox_Yes");
            host.Answer("Settings_Succes_RemoveProfileSettings".Localize());
            Assert.Empty(profiles.GetCurrentProfile().SelectedIndustryKeys);
        }
    }
}
