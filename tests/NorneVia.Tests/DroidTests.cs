using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Gms.Maps.Model;
using NorneVia.APIService;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Droid;
using NorneVia.Droid.DeviceManagers;
using NorneVia.Droid.Renderers;
using NorneVia.Helpers;
using NorneVia.Models;
using NorneVia.ViewControls.Tordenia.CustomMap;
using Plugin.CurrentActivity;
using Prism.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace NorneVia.Tests
{
    /// <summary>
    /// The Android part's own rules, on the Android stand-ins.
    /// </summary>
    public class DroidTests
    {
        [Fact]
        public void SQLiteAndroid_copies_the_raw_database_once_and_again_when_its_version_is_older()
        {
            // HOME points to a fresh temp folder, so the Documents folder under it starts empty
            // and the first call has to copy the database. The old value is kept so finally can
            // restore it.
            string home = Directory.CreateTempSubdirectory("nornevia-home").FullName, oldHome = Environment.GetEnvironmentVariable("HOME");
            try
            {
                Environment.SetEnvironmentVariable("HOME", home);
                string documents = Directory.CreateDirectory(Path.Combine(home, "Documents")).FullName;
                CrossCurrentActivity.Current.Init(new MainActivity(), null);
                var sqLite = new SQLiteAndroid();

                string path = sqLite.GetDatabasePath();
                Assert.Equal(Path.Combine(documents, "NorneVia.db"), path);
                // The first call copies the raw database and writes its version, 186, into
                // DbVersion.txt next to it.
                Assert.Equal("186", File.ReadAllText(Path.Combine(documents, "DbVersion.txt")));
                // Overwriting the database and calling again shows that a call with an equal
                // recorded version keeps the rows on the phone instead of copying again.
                File.WriteAllText(path, "rows stored on the phone");
                sqLite.GetDatabasePath();
                Assert.Equal("rows stored on the phone", File.ReadAllText(path));

                // Setting the recorded version to 185, one below 186, makes the next call replace
                // the file with the raw copy, byte for byte.
                File.WriteAllText(Path.Combine(documents, "DbVersion.txt"), "185");
                sqLite.GetDatabasePath();
                Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "raw", "NorneVia.db")), File.ReadAllBytes(path));
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", oldHome);
                Directory.Delete(home, true);
            }
        }

        /// <summary>
        /// in_ID becomes id-ID, gsw_CH becomes de-CH, ms_MY drops to the neutral ms, and the
        /// unknown xx_YY only has its underscore turned into a dash.
        /// </summary>
        [Theory]
        [InlineData("en_US", "en-US")]
        [InlineData("in_ID", "id-ID")]
        [InlineData("gsw_CH", "de-CH")]
        [InlineData("ms_MY", "ms")]
        [InlineData("xx_YY", "xx-YY")]
        public void Localize_maps_the_android_locale_to_a_dotnet_culture(string locale, string culture)
        {
            Java.Util.Locale.Default = new Java.Util.Locale(locale);
            try
            {
                Assert.Equal(culture, new Localize().GetCurrentCultureInfo().Name);
            }
            finally
            {
                // The default is reset so that later tests don't inherit this locale.
                Java.Util.Locale.Default = null;
            }
        }

        [Fact]
        public async Task CustomMapTileProvider_returns_a_stored_tile_and_no_tile_otherwise()
        {
            using (var db = new TestDatabase())
            {
                var tiles = db.Repository<IMapTileRepository>();
                // The tile is stored at x 2210, y 1460, zoom 12. The second request swaps x and y
                // and must miss, which shows that the lookup does not treat x and y as
                // interchangeable.
                await tiles.InsertOrReplaceItem(new MapTile { MapTileId = 1, zoom = 12, x = 2210, y = 1460, TileImage = new byte[] { 7 } });
                var provider = new CustomMapTileProvider(tiles);

                Assert.Equal(new byte[] { 7 }, provider.GetTile(2210, 1460, 12).Data);
                Assert.Same(TileProvider.NoTile, provider.GetTile(1460, 2210, 12));
            }
        }

        /// <summary>
        /// Builds a three-point route whose latitudes are offset by id/1000, so different routes
        /// don't overlap. For example, id 2, point 1 lies at 45.012, 14.01.
        /// </summary>
        static Route Route(int id, string name) => new Route
        {
            RouteId = id,
            RouteName = name,
            RoutePoints = new ObservableRangeCollection<RoutePoint>(Enumerable.Range(0, 3).Select(i => new RoutePoint { RouteId = id, PointIndex = i, Latitude = 45 + id / 1000d + i / 100d, Longitude = 14 + i / 100d }))
        };

        /// <summary>
        /// Runs queued main-thread work until the condition holds or ten seconds have passed, then
        /// asserts the condition. Renderer updates posted to the main thread are applied only
        /// inside this loop.
        /// </summary>
        static void Pump(Func<bool> until)
        {
            var limit = Stopwatch.StartNew();
            while (!until() && limit.Elapsed < TimeSpan.FromSeconds(10))
            {
                AndroidPlatformServices.RunMainThreadQueue();
                Thread.Sleep(10);
            }
            Assert.True(until());
        }

        [Fact]
        public void CustomMapRenderer_draws_a_line_per_real_route_and_a_line_then_its_info_window_opens_the_route()
        {
            var activity = new MainActivity();
            Forms.Init(activity, null);
            Route clicked = null;
            var map = new TordeniaCustomMap { RouteClicked = new DelegateCommand<Route>(r => clicked = r) };
            var renderer = new CustomMapRenderer(activity);
            renderer.SetElement(map);
            var ad = Route(3, "Ad");
            ad.WelrorelAd = new WelrorelAd { ID = 1 };

            map.Routes = new ObservableRangeCollection<Route> { Route(1, "Lighthouse loop"), Route(2, "Bay trail"), ad };
            // Three routes are set but only two lines are expected: the route that carries an ad
            // is not drawn as a line.
            Pump(() => renderer.Map?.Polylines.Count == 2);
            // Replacing the collection's contents with Bay trail alone must remove the lines that
            // are no longer needed, which leaves one.
            map.Routes.ReplaceRange(new[] { map.Routes[1] });
            Pump(() => renderer.Map.Polylines.Count == 1);

            var line = renderer.Map.Polylines.Single();
            // Tapping the line shows an info window on a marker titled with the route's name.
            // Tapping that window runs RouteClicked with the route, which the command stores in
            // clicked.
            renderer.Map.TapPolyline(line);
            var window = renderer.Map.Markers.Single(m => m.IsInfoWindowShown);
            Assert.Equal("Bay trail", window.Title);
            renderer.Map.TapInfoWindow(window);
            Assert.Equal(2, clicked.RouteId);
        }
    }
}
