/*
 * Talks to a REST backend over one shared HttpClient that sends the app key on every request.
 * GetDataAsync builds a relative query from the customer id and an optional modification date.
 * TryGetData prefixes that query with the primary base URL and, after a logged failure, retries
 * once against the secondary base if one is set. GetData and ExtractData then stream the JSON body
 * into a List<T>. LogWelrorelAdClick posts one click record and reports failures only through the
 * optional logger.
 */
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;
using NorneVia.Services.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace NorneVia.Services
{
    public class WELRORELService : ICBRService
    {
        /// <summary>
        /// Created once in the constructor and reused by every call, so the default headers and the
        /// timeout set there apply to all requests.
        /// </summary>
        HttpClient client;
        int _customerId;

        ITordeniaLogger _tordeniaLogger;
        /// <summary>
        /// Used by ExtractData to read each response straight from its stream instead of first
        /// loading it into a string.
        /// </summary>
        JsonSerializer _serializer = new JsonSerializer();

        /// <summary>
        /// tordeniaLogger may be null; every log call goes through ?., so logging is then skipped.
        /// </summary>
        public WELRORELService(int customerId, string restApiKey, ITordeniaLogger tordeniaLogger = null)
        {
            _customerId = customerId;
            _tordeniaLogger = tordeniaLogger;
            client = new HttpClient();
            client.DefaultRequestHeaders.Add("app-key", restApiKey);
            client.DefaultRequestHeaders.AcceptEncoding.Add(new System.Net.Http.Headers.StringWithQualityHeaderValue("gzip"));
            client.Timeout = TimeSpan.FromMinutes(10);
        }

        /// <summary>
        /// Because this is async void the caller gets no task, so every failure is caught and
        /// logged here instead of being thrown.
        /// </summary>
        public async void LogWelrorelAdClick(IWelrorelAd welrorelAd, string source, string deviceModel)
        {
            try
            {
                // Posts only to the primary base URL; the fallback in TryGetData does not apply
                // here.
                var postUrl = WelrorelApiSettings.RestApiUrl1 + WelrorelApiSettings.WelrorelAdLogUrl;
                var content = new StringContent(JsonConvert.SerializeObject(new WelrorelAdLog
                {
                    CustomerId = _customerId,
                    AdId = welrorelAd.ID,
                    Source = source,
                    Device = deviceModel,
                    Url = welrorelAd.Url
                }), Encoding.UTF8, "application/json");

                var response = await client.PostAsync(postUrl, content);

                // A non-success status does not throw; the response body is read and logged as the
                // reason.
                if (!response.IsSuccessStatusCode)
                {
                    var reason = await response.Content.ReadAsStringAsync();
                    _tordeniaLogger?.Error("Failed to post ad log data! {0}", reason);
                }
            }
            catch (Exception e)
            {
                _tordeniaLogger?.Error("Exception occured while posting ad log data! {0}", e.Message);
            }
        }

        public async Task<string> GetRawDataAsync(string apiUrl, DateTime? lastModifiedDT = null)
        {
            // apiUrl is used as the complete address and is not joined to a base URL the way
            // GetDataAsync paths are.
            string uri = string.Format("{0}?customerId={1}", apiUrl, _customerId);

            var response = await client.GetAsync(uri).ConfigureAwait(false);

            if (response != null && response.IsSuccessStatusCode && response.Content != null)
            {
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }

            throw new Exception(response == null ? "No response" : string.Format("{0} - {1}", (int)response.StatusCode, response.ReasonPhrase));
        }


        public async Task<List<T>> GetDataAsync<T>(string apiUrl, DateTime? lastModifiedDT) where T : ISyncableObject, new()
        {
            // For apiUrl "api/route" and customer 7 this gives "api/route?customerId=7";
            // TryGetData adds the base URL later.
            string uri = string.Format("{0}?customerId={1}", apiUrl, _customerId);

            // Seconds precision with no time zone, for example 2020-03-05T14:07:09, in the invariant
            // culture's calendar and separators; the value is sent as-is, without conversion to UTC.
            uri = lastModifiedDT != null ? string.Format("{0}&dateTimeModified={1}", uri, lastModifiedDT.Value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)) : uri;

            return await TryGetData<T>(uri).ConfigureAwait(false);
        }

        async Task<List<T>> TryGetData<T>(string uri) where T : new()
        {
            try
            {
                return await GetData<T>(WelrorelApiSettings.RestApiUrl1 + uri).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _tordeniaLogger?.Error(e, "Exception occured while getting data from {0}", uri);

                // Only one fallback attempt is made, and if the second base URL also fails, that
                // exception propagates without being logged here.
                if (string.IsNullOrWhiteSpace(WelrorelApiSettings.RestApiUrl2)) //No second api provided, so we throw original exception
                {
                    throw e;
                }
                else //Second api provided, so we try from there
                {
                    return await GetData<T>(WelrorelApiSettings.RestApiUrl2 + uri).ConfigureAwait(false);
                }
            }
        }

        async Task<List<T>> GetData<T>(string uri) where T : new()
        {
            var response = await client.GetAsync(uri).ConfigureAwait(false);

            if (response != null && response.IsSuccessStatusCode && response.Content != null)
            {
                // If the body deserializes to null, as with a literal JSON null, callers get an
                // empty list instead.
                return await ExtractData<T>(response.Content) ?? new List<T>();
            }

            throw new Exception(response == null ? "No response" : string.Format("{0} - {1}", (int)response.StatusCode, response.ReasonPhrase));
        }

        async Task<List<T>> ExtractData<T>(HttpContent content) where T : new()
        {
            using (var stream = await content.ReadAsStreamAsync())
            using (var streamReader = new System.IO.StreamReader(stream))
            using (var jsonTextReader = new JsonTextReader(streamReader))
            {
                return _serializer.Deserialize<List<T>>(jsonTextReader);
            }
        }
    }
}
