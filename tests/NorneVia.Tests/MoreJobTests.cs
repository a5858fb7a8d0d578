using System;
using System.IO;
using NorneVia.AndroidHost;
using NorneVia.Helpers;
using NorneVia.Services;
using Xunit;

namespace NorneVia.Tests
{
    /// <summary>
    /// The jobs around the menu: photos, news, ads, language, safety, about, push, permissions and
    /// the debug views.
    /// </summary>
    public class MoreJobTests : IDisposable
    {
        readonly ApiStandIn _api = new ApiStandIn();
        PhoneHost _phone;

        /// <summary>
        /// The first read creates and starts the host, and later reads reuse it.
        /// </summary>
        PhoneHost Phone => _phone ?? (_phone = new PhoneHost(_api));

        string Screen => Phone.Screen;

        public void Dispose()
        {
            _phone?.Dispose();
            _api.Dispose();
        }

        [Fact]
        public void The_gallery_shows_the_images_it_was_given()
        {
            Phone.Tap("row: Coast");
            Phone.Tap("] Lighthouse loop");
            Phone.Tap("images.png");

            Assert.StartsWith("== PhotosPage (modal)", Screen);
            // This exact block, indented under the carousel, pins both images and their order.
            Assert.Contains("carousel with indicators:\n  image: https://images.bikeroutes.example/3.jpg\n  image: https://images.bikeroutes.example/7.jpg\n", Screen);
        }

        [Fact]
        public void The_main_menu_shows_the_links_that_apply_and_each_opens_its_page()
        {
            Phone.Tap("menu.png");
            Assert.StartsWith("== MainMenuPage (modal)", Screen);
            Assert.Contains("v1.0.0 (10.07.2019 16:09)", Screen);
            Assert.Contains("] Events", Screen);
            Assert.Contains("] Promotional ads", Screen);
            // From the regions page, the menu leaves out All routes and Log. All routes appears
            // once a region is open.
            Assert.DoesNotContain("] All routes", Screen);
            Assert.DoesNotContain("] Log", Screen);
            Assert.Contains("web: https://norne.example/partners", Phone.Tap("] Partners"));
            Phone.Type("back");
            Assert.Contains("web: https://norne.example/en/about-us", Phone.Tap("] About us"));
            Phone.Type("back");
            // Tapping the menu icon while the menu is open leaves it and returns to the regions
            // page.
            Assert.StartsWith("== RegionsPage", Phone.Tap("menu.png"));

            Phone.Tap("row: Coast");
            Phone.Tap("menu.png");
            Phone.Tap("] All routes");
            Assert.StartsWith("== RoutesPage", Screen);
            Phone.Tap("menu.png");
            Assert.StartsWith("== RoutePoisPage", Phone.Tap("] Places of interest"));
            Phone.Tap("menu.png");
            Assert.StartsWith("== SafetyPage", Phone.Tap("] Safety"));
            Phone.Tap("menu.png");
            // The trailing $ keeps this tap from matching About us.
            Assert.StartsWith("== AboutPage", Phone.Tap("] About$"));
            Phone.Tap("menu.png");
            Assert.StartsWith("== RegionsPage", Phone.Tap("] Home"));
        }

        [Fact]
        public void Choosing_croatian_translates_the_pages_opened_afterwards()
        {
            Phone.Tap("menu.png");
            Phone.Tap("button: hr");
            // Back from a page the menu opened shows the menu again, translated anew.
            Phone.Tap("] Partneri");
            Phone.Type("back");
            // After the switch, the Partners page loads its Croatian address.
            Assert.Contains("web: https://norne.example/hr/partneri", Phone.Tap("] Partneri"));
            Phone.Type("back");
            Phone.Tap("menu.png");
            Phone.Tap("row: Coast");

            // Route names come translated, kilometres use a decimal comma and filter labels are in
            // Croatian.
            Assert.Contains("] Lighthouse loop (hr)", Screen);
            Assert.Contains("12,4 km", Screen);
            Assert.Contains("] Filtriraj po duljini rute", Screen);

            Phone.Tap("menu.png");
            // Switching back to en takes effect on the menu at once, and the routes page is in
            // English again when the menu is reopened.
            Phone.Tap("button: en");
            Assert.Contains("] Home", Screen);
            Phone.Tap("menu.png");
            Assert.Contains("] Filter by route length", Screen);
        }

        [Fact]
        public void News_list_in_two_columns_and_open_translated_with_their_date_or_schedule()
        {
            Phone.Tap("menu.png");
            Phone.Tap("] Events");
            Assert.StartsWith("== NewsFeedPage", Screen);
            Assert.Contains("image: https://images.bikeroutes.example/9.jpg", Screen);
            Assert.Contains("] Spring race", Screen);
            Assert.Contains("] New trail", Screen);
            Assert.DoesNotContain("Old race", Screen);

            Phone.Tap("] New trail");
            // A news item without a schedule shows its date and has no Photos entry, while the
            // scheduled one shows its time and has photos.
            Assert.Contains("06.01.2024", Screen);
            Assert.DoesNotContain("] Photos", Screen);
            Phone.Type("back");
            Phone.Tap("] Spring race");
            Assert.Contains("Saturday 9:00", Screen);
            Assert.Contains("image: https://images.bikeroutes.example/6.jpg", Phone.Tap("] Photos"));
        }

        [Fact]
        public void Ads_list_every_active_ad_and_open_what_they_are_about()
        {
            Phone.Tap("menu.png");
            Phone.Tap("] Promotional ads");
            Assert.StartsWith("== WelrorelAdsPage", Screen);
            Assert.Contains("Harbour pizza", Screen);
            // The ad named Expired offer is not listed.
            Assert.DoesNotContain("Expired offer", Screen);

            // Each ad leads to one linked item through its own icon: a POI, an event or a route.
            // Two backs return from that item and from the ad's details to the list.
            Phone.Tap("Visit the lighthouse");
            Assert.Contains("image: assocPOI.png", Screen);
            Phone.Tap("assocPOI.png");
            Assert.StartsWith("== PoiDetailsPage", Screen);
            Assert.Contains("Old lighthouse", Screen);

            Phone.Type("back");
            Phone.Type("back");
            Phone.Tap("Join the new trail opening");
            Phone.Tap("assocEvent.png");
            Assert.StartsWith("== NewsFeedDetailsPage", Screen);
            Assert.Contains("New trail", Screen);

            Phone.Type("back");
            Phone.Type("back");
            Phone.Tap("Ride the lighthouse loop");
            Phone.Tap("assocRoute.png");
            Assert.StartsWith("== RouteDetailsPage", Screen);
            Assert.Contains("12.4 km", Screen);
        }

        [Fact]
        public void Safety_shows_the_tips_and_the_position_while_it_is_open()
        {
            Phone.Tap("menu.png");
            Phone.Tap("] Safety");
            Assert.Contains("Safety tips", Screen);

            Phone.Type("gps 45.3 14.4");
            // Positions print in degrees, minutes and seconds: 45.3° is 45°18′ (0.3 × 60) and
            // 14.4° is 14°24′. The next fix, 45.4 and 14.5, gives 24′ and 30′.
            Assert.Contains("45°18′0″N 14°24′0″E", Screen);
            Phone.Type("gps 45.4 14.5");
            Assert.Contains("45°24′0″N 14°30′0″E", Screen);

            // A second host with the location permission denied uses the same API, and its safety
            // page must not show the fix.
            using (var refused = new PhoneHost(_api, ("NORNEVIA_LOCATION_PERMISSION", "denied")))
            {
                refused.Tap("menu.png");
                refused.Tap("] Safety");
                Assert.DoesNotContain("45°18′0″N", refused.Type("gps 45.3 14.4"));
            }
        }

        [Fact]
        public void About_shows_the_version_and_opens_the_link_and_the_mail()
        {
            Phone.Tap("welrorelLogo");
            Assert.Contains("v1.0.0", Screen);
            Assert.Contains("opened: http://www.cycling-app.example/", Phone.Tap("For more information"));
            Assert.Contains("opened: mailto:info@cycling-app.example", Phone.Tap("info@cycling-app.example"));
        }

        [Fact]
        public void A_push_opens_the_first_page_it_names_or_shows_its_message()
        {
            // A push naming only a route leaves the app on the regions page, and one with only a
            // title and a message shows an alert.
            Assert.StartsWith("== RegionsPage", Phone.Type("push routeId=101"));
            Assert.Contains("alert: News | Hello | [Ok]", Phone.Type("push title=News message=Hello"));

            // With both a POI id and a news id given, the POI page opens.
            Phone.Type("push poiId=1 newsFeedId=2 message=Hi");
            Assert.StartsWith("== PoiDetailsPage", Screen);
            Assert.Contains("Old lighthouse", Screen);
            Phone.Type("push welrorelAdId=3 message=Hi");
            Assert.StartsWith("== WelrorelAdDetailsPage", Screen);
        }

        [Fact]
        public void The_location_is_asked_for_once_with_the_alert_the_answer_calls_for()
        {
            using (var refused = new PhoneHost(_api, ("NORNEVIA_LOCATION_PERMISSION", "denied")))
            {
                // Splitting on the alert text gives two pieces only when it occurs exactly once,
                // so the refusal alert is shown once.
                Assert.Equal(2, refused.Screen.Split("alert: Location | Unable to get your location without location permission.").Length);
            }
            // With the rationale flag set, the alert that explains the permission appears instead
            // of the refusal one.
            using (var rationale = new PhoneHost(_api, ("NORNEVIA_LOCATION_PERMISSION", "denied"), ("NORNEVIA_LOCATION_RATIONALE", "1")))
            {
                Assert.Contains("alert: Location | In order to show your location on route", rationale.Screen);
                Assert.DoesNotContain("Unable to get your location", rationale.Screen);
            }
            // Reading Screen starts the default host, which has the permission and shows no alert.
            Assert.DoesNotContain("alert:", Screen);
        }

        [Fact]
        public void With_the_debug_switches_on_log_messages_are_stored_shown_and_listed_and_memory_is_shown()
        {
            // HOME and the API address are kept so that finally can restore them. The three debug
            // switches are static and are also turned off again there.
            string home = Directory.CreateTempSubdirectory("nornevia-phone").FullName, oldHome = Environment.GetEnvironmentVariable("HOME"), oldUrl = WelrorelApiSettings.RestApiUrl1;
            Settings.LogToDB = Settings.ShowLogNotifications = Settings.ShowMemoryView = true;
            try
            {
                // Route data that isn't JSON makes the sync of api/route throw, which produces the
                // logged exception.
                _api.Write("route.json", "not json");
                WelrorelApiSettings.RestApiUrl1 = _api.Url;
                // A new run of the app, whatever the tests before it synced.
                typeof(NorneVia.APIService.SyncManager).GetProperty("IsPartialSyncRequired").GetSetMethod(true).Invoke(null, new object[] { true });
                // This Phone is started directly with its own home folder instead of through the
                // lazy host.
                var phone = new Phone(home);
                phone.Start();

                var screen = phone.Screen();
                // The memory view prints two figures and a third in brackets, in any number
                // format.
                Assert.Matches(@"Used Memory:\n[\d.,]+/[\d.,]+ \([\d.,]+\)", screen);
                Assert.Contains("Exception occured while syncing api/route", screen);

                // The log notification is tapped by the number printed in front of it, which
                // Number finds.
                phone.Command("tap " + Number(screen, "row: Exception occured while syncing api/route"));
                screen = phone.Screen();
                Assert.StartsWith("== LogMessagesPage", screen);
                // The message occurring again later on the page shows it listed there as well as
                // shown.
                Assert.True(screen.LastIndexOf("Exception occured while syncing api/route") > screen.IndexOf("Exception occured while syncing api/route"), screen);
            }
            finally
            {
                Settings.LogToDB = Settings.ShowLogNotifications = Settings.ShowMemoryView = false;
                Environment.SetEnvironmentVariable("HOME", oldHome);
                WelrorelApiSettings.RestApiUrl1 = oldUrl;
            }
        }

        /// <summary>
        /// Finds the first line that contains the text and starts with "[" after its indentation,
        /// and returns what lies between "[" and the first "]". For example, "  [4] row: x" gives
        /// "4". If no line matches, it throws with the whole screen in the message.
        /// </summary>
        static string Number(string screen, string text)
        {
            foreach (var line in screen.Split('\n'))
            {
                if (line.Contains(text) && line.TrimStart().StartsWith("["))
                {
                    return line.TrimStart().Substring(1, line.TrimStart().IndexOf(']') - 1);
                }
            }
            throw new Xunit.Sdk.XunitException($"nothing to tap with '{text}' on:\n{screen}");
        }
    }
}
