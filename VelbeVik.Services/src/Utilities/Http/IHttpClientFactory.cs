/*
 * Builds an HttpClient with an optional access token, user agent and message handler, and exposes
 * an int DefaultTimeout.
 */
using System.Net.Http;

namespace VelbeVik.Services.Utilities.Http
{
    public interface IHttpClientFactory
    {
        HttpClient GetHttpClient(string accessToken = null, string userAgent = null, HttpMessageHandler handler = null);

        int DefaultTimeout { get; }
    }
}
