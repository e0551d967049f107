/*
 * Creates a new HttpClient on every call, with a two-minute timeout and a User-Agent header. The
 * caller may supply a message handler, such as a retry handler, and an access token for a basic
 * Authorization header.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace VelbeVik.Services.Utilities.Http
{
    public class HttpClientFactory : IHttpClientFactory
    {
        private const string UserAgentDefaultHeader = "VelbeVik";
        /// <summary>
        /// 120000 ms is 120 s. It applies whether or not a handler is passed.
        /// </summary>
        private const int DefaultTimeoutMiliseconds = 120000;

        public int DefaultTimeout => DefaultTimeoutMiliseconds;

        public HttpClient GetHttpClient(string accessToken = null, string userAgent = null, HttpMessageHandler handler = null)
        {
            HttpClient client;
            if (handler != null)
            {
                client = new HttpClient(handler) { Timeout = TimeSpan.FromMilliseconds(DefaultTimeout) };
            }
            else
            {
                // Without a handler, each client gets its own new HttpClientHandler.
                client = new HttpClient(new HttpClientHandler()) { Timeout = TimeSpan.FromMilliseconds(DefaultTimeout) };
            }

            // An empty or null user agent falls back to "VelbeVik".
            client.DefaultRequestHeaders.Add("User-Agent",
                !string.IsNullOrEmpty(userAgent) ? userAgent : UserAgentDefaultHeader);

            if (!string.IsNullOrEmpty(accessToken))
            {
                // The token is placed after the "basic" scheme exactly as given, with no encoding
                // done here.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("basic", accessToken);
            }

            return client;
        }
    }
}
