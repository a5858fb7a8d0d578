/*
 * Adds the app's REST API key as an "app-key" header to every request sent through this
 * HttpClientHandler, so image downloads carry the same credential as other API calls.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace NorneVia.Helpers
{
    public class AuthenticatedHttpImageClientHandler : HttpClientHandler
    {
        public AuthenticatedHttpImageClientHandler()
        {

        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
                                                                     CancellationToken cancellationToken)
        {
            try
            {
                request.Headers.Add("app-key", Settings.RestApiKey);
                // ConfigureAwait(false) lets the continuation run off the UI context, because
                // returning the response needs nothing from it.
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // A failed or cancelled send reaches the caller with its real cause.
                throw;
            }
        }
    }
}
