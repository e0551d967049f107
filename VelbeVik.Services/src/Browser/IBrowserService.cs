/*
 * Opens a URI and can report completion through an optional TaskCompletionSource<bool>, which
 * defaults to null. It also exposes flags about browser state, and HandleLoginTcs passes a boolean
 * login outcome.
 */
namespace VelbeVik.Services.Browser
{
    using System.Threading.Tasks;

    public interface IBrowserService
    {
        void OpenUri(string uri, TaskCompletionSource<bool> taskCompletionSource = null);

        bool WasLastOpenUriRanWithTaskCompletionSource { get; }

        bool PossibleToOpenBrowserInApp { get; }

        bool BrowserOpened { get; set; }

        void HandleLoginTcs(bool success);
    }
}
