using System;
using Xunit;

namespace NorneVia.Tests
{
    public class StartTests : IDisposable
    {
        readonly ApiStandIn _api = new ApiStandIn();

        public void Dispose() => _api.Dispose();

        [Fact]
        public void The_first_screen_lists_the_synced_regions_and_a_region_opens_its_routes()
        {
            using (var phone = new PhoneHost(_api))
            {
                Assert.StartsWith("== RegionsPage ==", phone.Screen);
                // Coast must be printed before Hills. The screen is passed as the message so a
                // failure shows it.
                Assert.True(phone.Screen.IndexOf("Coast") < phone.Screen.IndexOf("Hills"), phone.Screen);
                Assert.Contains("RUTE: 3", phone.Screen);

                phone.Tap("row: Coast");

                Assert.StartsWith("== RoutesPage ==", phone.Screen);
                Assert.Contains("Lighthouse loop", phone.Screen);
                Assert.Contains("Cliff climb", phone.Screen);
            }
        }

        [Fact]
        public void A_first_start_without_the_web_API_offers_pull_to_refresh_which_lists_the_regions_once_it_answers()
        {
            using (var api = new ApiStandIn(withSampleData: false))
            using (var phone = new PhoneHost(api))
            {
                Assert.Contains("] pull to refresh", phone.Screen);

                // The data is put in place only now, so the regions can only come from the sync
                // that the tap starts.
                api.CopySampleData();
                phone.Tap("pull to refresh");

                Assert.Contains("row: Coast", phone.Screen);
            }
        }
    }
}
