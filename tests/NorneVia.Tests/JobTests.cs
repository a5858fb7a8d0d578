using System;
using Xunit;

namespace NorneVia.Tests
{
    /// <summary>
    /// Each job as a user does it: the app started through the phone stand-in on the API
    /// stand-in's sample data, tapped and read through the screen the phone prints.
    /// </summary>
    public class JobTests : IDisposable
    {
        readonly ApiStandIn _api = new ApiStandIn();
        readonly PhoneHost _phone;

        public JobTests()
        {
            _phone = new PhoneHost(_api);
        }

        public void Dispose()
        {
            _phone.Dispose();
            _api.Dispose();
        }

        /// <summary>
        /// Read again on every use, so it always shows the screen after the latest tap or typed
        /// command.
        /// </summary>
        string Screen => _phone.Screen;

        /// <summary>
        /// Passes only when first occurs before the first occurrence of second. If second is
        /// missing, IndexOf gives -1 and the check fails. The message prints the screen to help
        /// find the cause.
        /// </summary>
        static void Before(string first, string second, string screen) => Assert.True(screen.IndexOf(first) >= 0 && screen.IndexOf(first) < screen.IndexOf(second), $"{first} before {second} on:\n{screen}");

        /// <summary>
        /// The "] " prefix ties the second tap to a route entry printed after its bracketed number.
        /// </summary>
        void OpenRoute(string region, string route)
        {
            _phone.Tap("row: " + region);
            _phone.Tap("] " + route);
        }

        [Fact]
        public void Start_lists_the_regions_in_index_order_with_their_route_counts_and_ads()
        {
            // The order follows the regions' index: the ad region Bike rental sits between Coast
            // and Hills, and Islands is not listed at all.
            Before("row: Coast", "row: Bike rental", Screen);
            Before("row: Bike rental", "row: Hills", Screen);
            Assert.Contains("RUTE: 3", Screen);
            Assert.Contains("RUTE: 1", Screen);
            Assert.DoesNotContain("Islands", Screen);
        }

        [Fact]
        public void Pull_to_refresh_runs_a_full_sync()
        {
            _api.Edit("region", rows => ApiStandIn.Row(rows, "RegionId", 2)["RegionTitle"] = "Green hills");
            // Three ads for the regions page, the one that fits listed last.
            _api.Edit("welrorelAd", rows =>
            {
                // Ads 1 and 2 get index 5 and ad 3 gets index 1, and ads 2 and 3 move to page 1.
                // The expected screen puts the lighthouse loop ad between Coast and the renamed
                // region, and Bike rental drops out.
                ApiStandIn.Row(rows, "ID", 1)["Index"] = 5;
                ApiStandIn.Row(rows, "ID", 2)["Index"] = 5;
                ApiStandIn.Row(rows, "ID", 3)["Index"] = 1;
            });
            _api.Edit("welrorelAdAppPage", rows =>
            {
                ApiStandIn.Row(rows, "ID", 2)["AppPageId"] = 1;
                ApiStandIn.Row(rows, "ID", 3)["AppPageId"] = 1;
            });

            _phone.Tap("pull to refresh");

            Before("row: Coast", "row: Ride the lighthouse loop", Screen);
            Before("row: Ride the lighthouse loop", "row: Green hills", Screen);
            Assert.DoesNotContain("row: Bike rental", Screen);
        }

        [Fact]
        public void A_region_opens_its_routes_and_an_ad_region_opens_its_link()
        {
            // An ad region opens its link outside the app, and the regions page stays on top.
            _phone.Tap("row: Bike rental");
            Assert.Contains("opened: https://rental.example/", Screen);
            Assert.StartsWith("== RegionsPage", Screen);

            _phone.Tap("row: Coast");
            Assert.StartsWith("== RoutesPage", Screen);
            // Routes, news and ads are mixed in one list, and these orders pin that mix.
            Before("] Lighthouse loop", "] Coast hotel", Screen);
            Before("] Ride the lighthouse loop", "] Spring race", Screen);
            Before("] Spring race", "] Bay trail", Screen);
            Assert.Contains("12.4 km", Screen);
            Assert.Contains("image: https://images.bikeroutes.example/3.jpg", Screen);
            // Showing the ad logs it to the API after a delay, so the log is polled for up to five
            // seconds instead of being read once.
            Assert.Contains("\"AdId\":1", _api.ReadWhen("welrorelAdLog.log", "\"AdId\":1"));
        }

        [Fact]
        public void On_the_routes_page_routes_news_and_ads_open_what_they_show()
        {
            _phone.Tap("row: Coast");
            _phone.Tap("] Spring race");
            Assert.StartsWith("== NewsFeedDetailsPage", Screen);
            Assert.Contains("Saturday 9:00", Screen);

            _phone.Type("back");
            _phone.Tap("] Ride the lighthouse loop");
            Assert.StartsWith("== WelrorelAdDetailsPage", Screen);
            Assert.Contains("Our favourite route", Screen);

            _phone.Type("back");
            _phone.Tap("] Coast hotel");
            // An ad with a link opens that link outside the app and also logs the view as AdId 2.
            Assert.Contains("opened: https://hotel.example/", Screen);
            Assert.Contains("\"AdId\":2", _api.ReadWhen("welrorelAdLog.log", "\"AdId\":2"));

            _phone.Tap("] Bay trail");
            Assert.StartsWith("== RouteDetailsPage", Screen);
        }

        [Fact]
        public void Filters_narrow_the_routes_and_all_brings_them_back()
        {
            _phone.Tap("row: Coast");
            _phone.Tap("] Filter by route length");
            Assert.StartsWith("== FilterPage", Screen);
            // Picking a length range goes back to the routes page with only the routes that match.
            _phone.Tap("row: 10 - 20 km");
            Assert.StartsWith("== RoutesPage", Screen);
            Assert.Contains("Lighthouse loop", Screen);
            Assert.DoesNotContain("Bay trail", Screen);

            _phone.Tap("] Filter by difficulty");
            // Choosing ALL under the difficulty filter brings back Bay trail, which the length
            // filter had hidden.
            _phone.Tap("] ALL");
            Assert.Contains("Bay trail", Screen);

            _phone.Tap("] Filter what is shown on the map");
            Assert.StartsWith("== RoutePoisPage", Screen);
            Assert.Contains("Old lighthouse", Screen);
        }

        [Fact]
        public void The_routes_map_draws_each_route_and_a_line_opens_its_route()
        {
            _phone.Tap("row: Coast");
            _phone.Tap("[3] ");
            // Splitting on "] polyline" gives one piece more than the number of occurrences, so
            // three lines give a length of 4.
            Assert.Equal(3, Screen.Split("] polyline").Length - 1);

            // The line named pl1 is Bay trail's, and its info window opens that route's details.
            _phone.Tap("] polyline pl1");
            Assert.Contains("info window: Bay trail", Screen);
            _phone.Tap("info window: Bay trail");
            Assert.StartsWith("== RouteDetailsPage", Screen);
            Assert.Contains("28.6 km", Screen);

            // The first back leaves the details and the second leaves the map, which returns to
            // the routes list.
            _phone.Type("back");
            _phone.Type("back");
            Assert.Contains("] Lighthouse loop", Screen);
        }

        [Fact]
        public void Route_details_show_the_stats_chart_and_links()
        {
            OpenRoute("Coast", "Lighthouse loop");
            Assert.Contains("12.4 km", Screen);
            Assert.Contains("230 m", Screen);
            Assert.Contains("chart markers: 5, 118", Screen);
            // Tap returns the new screen, so the web content of the Description page is checked
            // directly.
            Assert.Contains("web: <p>About Lighthouse loop</p>", _phone.Tap("] Description"));

            _phone.Type("back");
            _phone.Tap("image: share.png");
            // The shared text holds the route name and a share link carrying the route id, the
            // language and a cust value.
            Assert.Contains("shared: Lighthouse loop https://api.bikeroutes.example/public/shareroutes/101?lang=en&cust=5", Screen);

            _phone.Tap("image: images.png");
            Assert.StartsWith("== PhotosPage (modal)", Screen);
            Assert.Contains("image: https://images.bikeroutes.example/7.jpg", Screen);
        }

        [Fact]
        public void Route_pois_are_filtered_by_type_and_open_their_details()
        {
            OpenRoute("Coast", "Lighthouse loop");
            // The POI list opens filtered to sights: Old lighthouse is shown and Harbour cafe is
            // not.
            _phone.Tap("] POI");
            Assert.Contains("Old lighthouse", Screen);
            Assert.DoesNotContain("Harbour cafe", Screen);

            // Tapping the restaurants icon switches the filter to that type alone.
            _phone.Tap("RESTORANI.png");
            Assert.Contains("Harbour cafe", Screen);
            Assert.DoesNotContain("Old lighthouse", Screen);

            // Back from a POI brings back the default filter, with only its icon selected.
            _phone.Tap("Harbour cafe");
            _phone.Type("back");
            Assert.Contains("Old lighthouse", Screen);
            Assert.DoesNotContain("RESTORANI_selected.png", Screen);

            // Tapping the selected sights icon widens the list so the cafe shows again, together
            // with the Harbour pizza ad.
            _phone.Tap("SIGHTS_selected.png");
            Assert.Contains("Harbour cafe", Screen);
            // The \n ties the ad's image to the text line right after it.
            Assert.Contains("image: https://images.bikeroutes.example/4.jpg\nHarbour pizza", Screen);

            _phone.Tap("Harbour pizza");
            Assert.Contains("opened: https://pizza.example/", Screen);
            Assert.Contains("\"AdId\":4", _api.ReadWhen("welrorelAdLog.log", "\"AdId\":4"));

            _phone.Tap("map.png");
            Assert.StartsWith("== RouteMapPage", Screen);
            Assert.Contains("map (Street) at 45.304, 14.406", Screen);
        }

        [Fact]
        public void Poi_details_show_the_poi_its_photos_and_its_place_on_the_route_map()
        {
            OpenRoute("Coast", "Lighthouse loop");
            _phone.Tap("] POI");
            _phone.Tap("Old lighthouse");
            Assert.StartsWith("== PoiDetailsPage", Screen);
            Assert.Contains("web: <p>About Old lighthouse</p>", Screen);

            _phone.Tap("images.png");
            Assert.StartsWith("== PhotosPage", Screen);
            Assert.Contains("image: https://images.bikeroutes.example/11.jpg", Screen);

            _phone.Type("back");
            _phone.Tap("goToMap.png");
            Assert.StartsWith("== RouteMapPage", Screen);
            Assert.Contains("marker: Old lighthouse", Screen);
        }

        [Fact]
        public void The_route_map_shows_the_route_its_pois_the_position_chart_and_layers()
        {
            OpenRoute("Coast", "Lighthouse loop");
            _phone.Tap("] POI");
            _phone.Tap("map.png");
            // The Lighthouse loop is drawn as one line of ten points.
            Assert.Contains("] polyline pl0: 10 points", Screen);

            _phone.Tap("marker: Bike shop");
            _phone.Tap("info window: Bike shop");
            Assert.StartsWith("== PoiDetailsPage", Screen);
            Assert.Contains("Bike shop", Screen);

            _phone.Type("back");
            // A gps command feeds a position fix, and the map moves to it.
            _phone.Type("gps 45.3 14.4");
            Assert.Contains("map (Street) at 45.3, 14.4", Screen);
            _phone.Tap("arrow_up.png");
            // The chart shows the route's heights, with the route's own markers 5 and 118 followed
            // by a third marker that is the rider's, here at 5.
            Assert.Contains("chart points: 5, 118, 112, 5", Screen);
            Assert.Contains("chart markers: 5, 118, 5", Screen);
            // Further on, the rider's marker moves to the chart point of the nearest route point.
            _phone.Type("gps 45.32 14.43");
            _phone.Tap("arrow_up.png");
            // Tapped twice, the chart button leaves the chart showing again, now with the rider at
            // 112. The trailing \n makes sure no further marker follows.
            _phone.Tap("arrow_up.png");
            Assert.Contains("chart markers: 5, 118, 112\n", Screen);

            _phone.Tap("layer.png");
            Assert.StartsWith("== RouteMapLayersPage", Screen);
            _phone.Tap("Satellite");
            // The map keeps the place it was showing.
            Assert.Contains("map (Satellite) at 45.32, 14.43", Screen);
        }
    }
}
