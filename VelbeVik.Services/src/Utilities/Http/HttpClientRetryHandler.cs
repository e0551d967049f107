/*
 * A delegating handler that re-sends failed HTTP requests with Polly. A request counts as failed
 * if it throws HttpRequestException or returns a non-success status code. The handler is
 * constructed around an HttpClientHandler and consults the injected network manager before each
 * retry. A lost connection therefore stops retrying with a NetworkException instead of waiting out
 * the remaining delays.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Services.Network;
using Polly;

namespace VelbeVik.Services.Utilities.Http
{
    public class HttpClientRetryHandler : DelegatingHandler
    {
        private readonly INetworkManager _networkManager;

        public HttpClientRetryHandler(HttpClientHandler handler, INetworkManager networkManager) : base(handler) => _networkManager = networkManager;

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // There are up to 3 retries after the first attempt, waiting 3^1=3 s, 3^2=9 s and
            // 3^3=27 s. That makes at most 4 sends and 39 s of waiting. After the last retry, a
            // non-success response is returned as is and an HttpRequestException propagates.
            return await Policy
                .Handle<HttpRequestException>()
                .OrResult<HttpResponseMessage>(x => !x.IsSuccessStatusCode)
                .WaitAndRetryAsync(
                retryCount: 3,
                sleepDurationProvider: retryAttempt => TimeSpan.FromSeconds(Math.Pow(3, retryAttempt))
                , onRetry: (response, calculatedWaitDuration) =>
                {
                    // This check runs after a failure and before each wait. Being offline ends the
                    // retries at once instead of sleeping.
                    if (!_networkManager.IsConnected)
                    {
                        throw new NetworkException(new NetworkExceptionReasonDesc(NetworkExceptionReason.NoInternetConnection,
                           "Application must be connected to the network"));
                    }
                }).ExecuteAsync(async () => await base.SendAsync(request, cancellationToken));
        }
    }
}
