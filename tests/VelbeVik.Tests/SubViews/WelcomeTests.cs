using System;
using System.IO;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Stubs.AndroidHost;
using VelbeVik;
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
            var navigator = (INavigator)null;
            // The first start ends on the welcome step (the Instructions key opens WelcomeVelbeVikView).
            Assert.True(host.RunUntil(() => global::VelbeVik.App.IsAppSet && (navigator = Resolver.Resolve<INavigator>()).CurrentView == NavigationTypeKey.Instructions,
                TimeSpan.FromSeconds(60)), "the welcome step was not shown");

            Resolver.Resolve<WelcomeVelbeVikViewModel>().SkipLoginCommand.Execute(null);

            Assert.True(host.RunUntil(() => navigator.CurrentView == NavigationTypeKey.LanguageAndCountriesView, TimeSpan.FromSeconds(30)),
                "the country and language choice was not shown");
        }
    }
}
