using System;
using System.IO;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Stubs.AndroidHost;
using VelbeVik.Navigator;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.InitialLoad.ViewModels;
using Xunit;

namespace VelbeVik.Tests.SubViews
{
    public class WelcomeTests
    {
        /// <summary>
        /// Onboarding: on the welcome step a user who skips the login goes on to the country and language
        /// choice, through the navigator that App builds.
        /// </summary>
        [Fact]
        public void SkippingTheLoginOpensTheCountryAndLanguageChoice()
        {
            string data = Path.Combine(Path.GetTempPath(), "velbevik-welcome-" + Guid.NewGuid().ToString("N"));
            var host = new AndroidHost(data, _ => { });
            host.Start(AndroidHost.LaunchIntent());
            Assert.True(host.RunUntil(() => host.MainPage != null, TimeSpan.FromSeconds(60)), "no page was shown");

            Resolver.Resolve<WelcomeVelbeVikViewModel>().SkipLoginCommand.Execute(null);

            Assert.True(host.RunUntil(() => Resolver.Resolve<INavigator>().CurrentView == NavigationTypeKey.LanguageAndCountriesView,
                TimeSpan.FromSeconds(30)), "the country and language choice was not shown");
        }
    }
}
