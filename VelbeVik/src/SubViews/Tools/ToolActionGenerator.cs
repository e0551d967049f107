/*
 * Sends a tool item to one of two actions chosen by its ContentName. Items marked "app" launch an
 * application through the network manager. All other items open their Url, either outside the app
 * or in the in-app browser. A trailing "*" is always removed from the URL before use, but it
 * changes the route only for non-app items.
 */
using System;
using System.Threading.Tasks;
using VelbeVik.Services.Network;
using VelbeVik.Services.Tools;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Navigator;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Tools
{
    public class ToolActionGenerator : IToolActionGenerator
    {
        private readonly INetworkManager _networkManager;
        private readonly INavigator _navigator;

        /// <summary>
        /// Both dependencies come from the static resolver, so INetworkManager and INavigator must
        /// be registered before this constructor runs.
        /// </summary>
        public ToolActionGenerator()
        {
            _networkManager = Resolver.Resolve<INetworkManager>();
            _navigator = Resolver.Resolve<INavigator>();
        }

        /// <inheritdoc />
        public async Task RunAction(ToolItem toolItem)
        {
            if (toolItem.ContentName == "app")
            {
                await RunAppAction(toolItem.Url);
            }
            else
            {
                await RunToolAction(toolItem.Url);
            }
        }

        private async Task RunAppAction(string url)
        {
            // Here the star is only removed and does not change the route, so "x*" becomes "x".
            if (url.EndsWith("*"))
            {
                url = url.Substring(0, url.Length - 1);
            }

            await _networkManager.ExecuteApplicationAsync(url);
        }

        private async Task RunToolAction(string address)
        {
            if (address.EndsWith("*"))
            {
                Device.OpenUri(new Uri(address.Substring(0, address.Length - 1)));
            }
            else
            {
                await _navigator.ShowBrowser(address);
            }
        }
    }
}
