using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;
using NorneVia.Services;
using Xunit;

namespace NorneVia.Tests
{
    public class WELRORELServiceTests : IDisposable
    {
        /// <summary>
        /// EntityId and ID are the same value.
        /// </summary>
        class Row : ISyncableObject
        {
            public int ID { get; set; }
            public int? CustomerId { get; set; }
            public int EntityId { get => ID; set => ID = value; }
            public byte RowState { get; set; }
            public DateTime LastModifiedDT { get; set; }
        }

        class Ad : IWelrorelAd
        {
            public int ID { get; set; }
            public string Url { get; set; }
            public int EntityId { get => ID; set => ID = value; }
            public byte RowState { get; set; }
            public DateTime LastModifiedDT { get; set; }
        }

        class RecordingLogger : ITordeniaLogger
        {
            public List<string> Errors = new List<string>();
            /// <summary>
            /// Each message is formatted with its arguments and kept; the exception is not stored.
            /// </summary>
            public void Error(string errorMessage, params object[] args) => Errors.Add(string.Format(errorMessage, args));
            public void Error(Exception ex, string errorMessage, params object[] args) => Errors.Add(string.Format(errorMessage, args));
        }

        readonly ApiStandIn _api = new ApiStandIn(withSampleData: false);
        /// <summary>
        /// The static addresses are saved here so Dispose can put them back after the tests change
        /// them.
        /// </summary>
        readonly string _url1 = WelrorelApiSettings.RestApiUrl1, _url2 = WelrorelApiSettings.RestApiUrl2;

        public WELRORELServiceTests()
        {
            // Row 1 belongs to customer 5 and row 2 to customer 4. Row 3 has no customer, RowState
            // 3 and a later March time.
            _api.Write("rows.json", @"[
 {""ID"": 1, ""CustomerId"": 5, ""RowState"": 1, ""LastModifiedDT"": ""2024-01-01T10:00:00""},
 {""ID"": 2, ""CustomerId"": 4, ""RowState"": 1, ""LastModifiedDT"": ""2024-01-01T10:00:00""},
 {""ID"": 3, ""RowState"": 3, ""LastModifiedDT"": ""2024-03-01T10:00:00""}]");
        }

        public void Dispose()
        {
            WelrorelApiSettings.RestApiUrl1 = _url1;
            WelrorelApiSettings.RestApiUrl2 = _url2;
            _api.Dispose();
        }

        [Fact]
        public async Task GetDataAsync_fetches_the_customers_rows_changed_since_the_given_time()
        {
            WelrorelApiSettings.RestApiUrl1 = _api.Url;
            var service = new WELRORELService(5, "key");

            // With no time, rows 1 and 3 come back: customer 4's row is left out, and the row
            // without a customer is kept.
            var all = await service.GetDataAsync<Row>("api/rows", null);
            // Since noon on February 1, only row 3, changed in March, is newer.
            var since = await service.GetDataAsync<Row>("api/rows", new DateTime(2024, 2, 1, 12, 0, 0));
            // A device culture with another calendar (year 2567) or time separator sends the same date.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            var sinceOnThaiDevice = await service.GetDataAsync<Row>("api/rows", new DateTime(2024, 2, 1, 12, 0, 0));
            // The culture is put back before the asserts.
            CultureInfo.CurrentCulture = culture;

            Assert.Equal(new[] { 1, 3 }, all.Select(x => x.ID));
            Assert.Equal(new[] { 3 }, since.Select(x => x.ID));
            Assert.Equal(3, since[0].RowState);
            Assert.Equal(new[] { 3 }, sinceOnThaiDevice.Select(x => x.ID));
        }

        [Fact]
        public async Task GetDataAsync_falls_back_to_the_second_address_and_throws_without_one()
        {
            WelrorelApiSettings.RestApiUrl1 = _api.Url + "missing/";
            var logger = new RecordingLogger();
            var service = new WELRORELService(5, "key", logger);

            WelrorelApiSettings.RestApiUrl2 = _api.Url;
            // The fallback returns the two rows seen for customer 5 above.
            Assert.Equal(2, (await service.GetDataAsync<Row>("api/rows", null)).Count);

            WelrorelApiSettings.RestApiUrl2 = "";
            await Assert.ThrowsAnyAsync<Exception>(() => service.GetDataAsync<Row>("api/rows", null));
            // Two errors are logged across both calls.
            Assert.Equal(2, logger.Errors.Count);
        }

        [Fact]
        public async Task LogWelrorelAdClick_posts_the_click_and_only_logs_a_failed_post()
        {
            WelrorelApiSettings.RestApiUrl1 = _api.Url;
            var logger = new RecordingLogger();
            var service = new WELRORELService(5, "key", logger);

            service.LogWelrorelAdClick(new Ad { ID = 7, Url = "https://ad.example/" }, "RoutesPage", "Phone");
            await Until(() => _api.Read("welrorelAdLog.log").Contains("\"AdId\":7"));
            Assert.Contains("\"CustomerId\":5", _api.Read("welrorelAdLog.log"));
            Assert.Contains("\"Source\":\"RoutesPage\"", _api.Read("welrorelAdLog.log"));

            WelrorelApiSettings.RestApiUrl1 = _api.Url + "missing/";
            // A failed post is not thrown to the caller; it only appears as a logged error.
            service.LogWelrorelAdClick(new Ad { ID = 8 }, "RoutesPage", "Phone");
            await Until(() => logger.Errors.Count == 1);
            Assert.StartsWith("Failed to post ad log data!", logger.Errors[0]);
        }

        /// <summary>
        /// The condition is polled up to 100 times, 50 ms apart, about five seconds, and then
        /// checked once more so a timeout fails the test.
        /// </summary>
        static async Task Until(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                await Task.Delay(50);
            }
            Assert.True(condition());
        }
    }
}
