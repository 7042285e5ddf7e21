/*
 * Sends the app's GET and POST calls to the API base URL through one HttpClient shared by every
 * instance. Both public methods pass into SendAsync. SendAsync checks connectivity and builds the
 * request, adding a bearer token from the default shared preferences and an optional X-Request-Id
 * header. It then limits the whole exchange to the instance's Timeout with a cancellation token
 * and turns cancellation into RequestTimeoutException. Every call that gets past the connectivity
 * check is reported to analytics with its URL, method, network type, app version and elapsed
 * ticks, whether it succeeds or throws.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using AndroidX.Preference;
using IxvoMex.Model.Exceptions;
using IxvoMex.Model.Interfaces;
using IxvoMex.Utility;
using WelteRel.Utility;

namespace WelteRel.Services
{
    public class OkHttpBasedHttpClient : IHttpClient
    {
        /// <summary>
        /// The shared client's own timeout is infinite, so only the per-call cancellation token
        /// built from Timeout limits a request.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        private readonly Context _context;
        private readonly IAppAnalytics _appAnalytics;

        public OkHttpBasedHttpClient(Context context, IAppAnalytics appAnalytics)
        {
            _context = context;
            _appAnalytics = appAnalytics;
        }

        /// <summary>
        /// Read on each send, so a change applies to the next call only.
        /// </summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        public Task<string> MakeGetRequestAsync(string relativeURL)
        {
            return SendAsync(HttpMethod.Get, relativeURL, null, null);
        }

        public Task<string> MakePostRequestAsync(string relativeURL, string payload = null, string requestUnquieIdentifier = null)
        {
            // A null payload becomes an empty string, so a POST always carries a JSON content
            // body. A GET passes null and gets no body.
            return SendAsync(HttpMethod.Post, relativeURL, payload ?? string.Empty, requestUnquieIdentifier);
        }

        private async Task<string> SendAsync(HttpMethod method, string relativeURL, string payload, string requestId)
        {
            // This throws before the stopwatch and the try block, so an offline call is never
            // tracked in analytics.
            if (!Connectivity.IsConnected(_context))
            {
                throw new NoActiveInternetException(Constants.NoInternetMessage);
            }

            // ApiURL strips trailing slashes, so relativeURL needs its own leading slash. For
            // example, a base ending in "/api/" becomes "/api", and "/orders" is then appended to
            // it.
            var request = new HttpRequestMessage(method, _context.ApiURL() + relativeURL);
            if (payload != null)
            {
                request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            }

            // The token is read anew for each request, so a stored or removed token takes effect
            // on the next call. If it is missing or empty, no Authorization header is sent.
            var token = PreferenceManager.GetDefaultSharedPreferences(_context).GetString("authToken", null);
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + token);
            }

            if (!string.IsNullOrEmpty(requestId))
            {
                request.Headers.TryAddWithoutValidation("X-Request-Id", requestId);
            }

            var watch = Stopwatch.StartNew();
            try
            {
                // One token covers both the send and the reading of the body, so the two together
                // must finish within Timeout.
                using (var cancellation = new CancellationTokenSource(Timeout))
                {
                    var response = await _client.SendAsync(request, cancellation.Token).ConfigureAwait(false);
                    // A non-2xx status throws HttpRequestException. It is not caught here and
                    // reaches the caller, but the finally block still records the call.
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync(cancellation.Token).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException ex)
            {
                // Only this method's token cancels here, so a cancellation means the Timeout ran
                // out.
                throw new RequestTimeoutException(Constants.ApiCallTookLongTimeErrorMessage, ex);
            }
            finally
            {
                // This runs after success, an HTTP error or a timeout. The elapsed time is in
                // ticks of 100 ns, and the network type name is null when GetNetworkInfo returns
                // null.
                _appAnalytics.TrackApiCall(relativeURL, method.Method, Connectivity.GetNetworkInfo(_context)?.TypeName,
                    AndroidBasedMethods.GetAppVersionName(_context), watch.Elapsed.Ticks);
            }
        }
    }
}
