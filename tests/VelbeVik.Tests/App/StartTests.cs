using System;
using System.IO;
using Stubs.AndroidHost;
using VelbeVik.Pages;
using Xunit;

namespace VelbeVik.Tests.App
{
    public class StartTests
    {
        /// <summary>
        /// The launcher's start, as stubs/AndroidHost plays it, on a new data folder: App builds the container, the
        /// start mode finds the store empty and the navigator shows the first-run page.
        /// </summary>
        [Fact]
        public void StartOnAnEmptyStoreShowsTheFirstRunPage()
        {
            string data = Path.Combine(Path.GetTempPath(), "velbevik-start-" + Guid.NewGuid().ToString("N"));
            var host = new AndroidHost(data, _ => { });

            host.Start(AndroidHost.LaunchIntent());

            Assert.True(host.RunUntil(() => host.MainPage != null, TimeSpan.FromSeconds(60)), "no page was shown");
            Assert.IsType<InitialLoadPage>(host.MainPage);
        }
    }
}
