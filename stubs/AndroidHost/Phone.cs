// The phone stand-in: plays the device for NorneVia's MainActivity on the Android stand-ins. It
// starts the activity, runs the main thread, shows the page as text with a number on each thing
// that can be tapped, and carries out the user's commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.Gms.Maps.Model;
using FFImageLoading.Forms;
using Microsoft.AppCenter.Push;
using NorneVia.APIService;
using NorneVia.Droid;
using NorneVia.Services;
using Plugin.Geolocator;
using Plugin.Share;
using Prism.Ioc;
using Prism.Navigation;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;

namespace NorneVia.AndroidHost
{
    public class Phone
    {
        readonly string _home;
        readonly Dictionary<Xamarin.Forms.Maps.Map, MapRenderer> _renderers = new Dictionary<Xamarin.Forms.Maps.Map, MapRenderer>();
        readonly List<Action> _taps = new List<Action>();
        MainActivity _activity;
        Page _shown;
        int _alerts, _links, _shares;

        public Phone(string home)
        {
            _home = home;
        }

        /// <summary>
        /// The app's private storage becomes HOME, the API address comes from NORNEVIA_API_URL,
        /// then MainActivity is created and started.
        /// </summary>
        public void Start()
        {
            // The app's files folders, where .NET looks for the user's documents and local data.
            Directory.CreateDirectory(Path.Combine(_home, "Documents"));
            Directory.CreateDirectory(Path.Combine(_home, ".local", "share"));
            Environment.SetEnvironmentVariable("HOME", _home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_home, ".local", "share"));
            var api = Environment.GetEnvironmentVariable("NORNEVIA_API_URL");
            if (!string.IsNullOrWhiteSpace(api))
            {
                WelrorelApiSettings.RestApiUrl1 = api.EndsWith("/") ? api : api + "/";
            }
            // What the user answers when the app asks for the location, and whether Android wants a
            // rationale shown first.
            var permissions = Plugin.Permissions.CrossPermissions.Current;
            permissions.Answer = Environment.GetEnvironmentVariable("NORNEVIA_LOCATION_PERMISSION") == "denied" ? Plugin.Permissions.Abstractions.PermissionStatus.Denied : Plugin.Permissions.Abstractions.PermissionStatus.Granted;
            permissions.ShouldShowRationale = Environment.GetEnvironmentVariable("NORNEVIA_LOCATION_RATIONALE") == "1";
            _activity = new MainActivity();
            _activity.Create(new Android.OS.Bundle());
            _activity.Start();
            // The first screen is the one after the first sync.
            Settle(() => !SyncManager.IsPartialSyncRequired);
        }

        /// <summary>
        /// Carries out one command: tap N, back, push key=value ..., gps LAT LON.
        /// </summary>
        public void Command(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case "tap":
                    _taps[int.Parse(words[1]) - 1]();
                    break;
                case "back":
                    if (!Shown().SendBackButtonPressed())
                    {
                        // When no page handles back, this goes back through Prism. On Android, the
                        // activity would finish by default.
                        App.Current.PrismContainer.Resolve<INavigationService>().GoBackAsync();
                    }
                    break;
                case "push":
                    Push.Deliver(null, null, words.Skip(1).Select(w => w.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : ""));
                    break;
                case "gps":
                    CrossGeolocator.Current.SetPosition(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture), double.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case null:
                    break;
                default:
                    throw new ArgumentException("commands: tap N, back, push key=value ..., gps LAT LON, quit");
            }
            Settle();
        }

        /// <summary>
        /// Runs the main thread until the app has had nothing to do for a while, no sync runs and
        /// what the caller waits for has happened.
        /// </summary>
        public void Settle(Func<bool> done = null)
        {
            var idle = Stopwatch.StartNew();
            var limit = Stopwatch.StartNew();
            while (limit.Elapsed < TimeSpan.FromSeconds(60))
            {
                if (AndroidPlatformServices.RunMainThreadQueue() | ShowPage() || AndroidPlatformServices.Animating)
                {
                    idle.Restart();
                }
                else if (idle.ElapsedMilliseconds > 500 && SyncManager.IsSyncComplete && (done == null || done()))
                {
                    return;
                }
                else
                {
                    Thread.Sleep(10);
                }
            }
        }

        static Page Shown()
        {
            var main = Application.Current.MainPage;
            var page = main.Navigation.ModalStack.LastOrDefault() ?? main;
            while (page is NavigationPage navigationPage)
            {
                page = navigationPage.CurrentPage;
            }
            return page;
        }

        /// <summary>
        /// Tells pages when they appear and disappear, and gives each map on the page shown its
        /// registered renderer; true when anything changed.
        /// </summary>
        bool ShowPage()
        {
            bool changed = false;
            var main = Application.Current.MainPage;
            // Every page on the stack has its platform, so its alerts are shown.
            foreach (var stacked in new[] { main }.Concat(main.Navigation.ModalStack).Concat(main.Navigation.ModalStack.Concat(new[] { main }).OfType<NavigationPage>().SelectMany(n => n.Navigation.NavigationStack)))
            {
                stacked.IsPlatformEnabled = true;
            }
            var page = Shown();
            if (page != _shown)
            {
                _shown?.SendDisappearing();
                _shown = page;
                page.SendAppearing();
                changed = true;
            }
            foreach (var map in Descendants(page).OfType<Xamarin.Forms.Maps.Map>().Where(m => !_renderers.ContainsKey(m)))
            {
                var renderer = (MapRenderer)Activator.CreateInstance(Registrar.Registered.GetHandlerType(map.GetType()), (Android.Content.Context)_activity);
                _renderers[map] = renderer;
                renderer.SetElement(map);
                changed = true;
            }
            return changed;
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            return new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));
        }

        /// <summary>
        /// The page shown as text, with what the app did since the last screen (alerts, opened
        /// links, shares).
        /// </summary>
        public string Screen()
        {
            _taps.Clear();
            var text = new StringBuilder();
            var page = Shown();
            text.AppendLine($"== {page.GetType().Name}{(Application.Current.MainPage.Navigation.ModalStack.Contains(page) ? " (modal)" : "")} ==");
            Write(page, text, "");
            foreach (var alert in AndroidPlatformServices.Alerts.Skip(_alerts))
            {
                text.AppendLine($"alert: {alert.Title} | {alert.Message} | [{alert.Cancel}]");
            }
            foreach (var uri in AndroidPlatformServices.OpenedUris.Skip(_links))
            {
                text.AppendLine($"opened: {uri}");
            }
            foreach (var shared in CrossShare.Current.Shared.Skip(_shares))
            {
                text.AppendLine($"shared: {shared.Title} {shared.Url}");
            }
            (_alerts, _links, _shares) = (AndroidPlatformServices.Alerts.Count, AndroidPlatformServices.OpenedUris.Count, CrossShare.Current.Shared.Count);
            return text.ToString();
        }

        string Tappable(Action tap)
        {
            _taps.Add(tap);
            return $"[{_taps.Count}] ";
        }

        void Write(Element element, StringBuilder text, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            var taps = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? new List<TapGestureRecognizer>();
            string number = taps.Count > 0 ? Tappable(() => taps.ForEach(t => t.SendTapped((View)element))) : "";
            string line = null;
            switch (element)
            {
                case Label label:
                    line = label.Text ?? label.FormattedText?.ToString();
                    break;
                case Button button:
                    number = Tappable(button.SendClicked);
                    line = "button: " + button.Text;
                    break;
                case CachedImage image:
                    line = "image: " + Describe(image.Source);
                    break;
                case WebView web:
                    line = "web: " + (web.Source is UrlWebViewSource url ? url.Url : (web.Source as HtmlWebViewSource)?.Html);
                    break;
                case SfChart chart:
                    foreach (var series in chart.Series.Where(s => s.ItemsSource != null))
                    {
                        var values = series.ItemsSource.Cast<object>().Select(p => p.GetType().GetProperty(series.YBindingPath)?.GetValue(p)).ToList();
                        text.AppendLine($"{indent}chart {(series.DataMarker != null ? "markers" : "points")}: {string.Join(", ", values)}");
                    }
                    return;
                case ListView list:
                    if (list.IsPullToRefreshEnabled && list.RefreshCommand != null)
                    {
                        text.AppendLine($"{indent}{Tappable(list.BeginRefresh)}pull to refresh");
                    }
                    var cells = list.TemplatedItems;
                    for (int i = 0; i < cells.Count; i++)
                    {
                        int row = i;
                        var cell = cells[row];
                        text.AppendLine($"{indent}{Tappable(() => list.NotifyRowTapped(row, cell))}row: {string.Join(" ", Descendants((cell as ViewCell)?.View ?? (Element)cell).OfType<Label>().Where(l => l.IsVisible).Select(l => FirstText(l)).Where(t => t != null))}");
                        if (cell is ViewCell viewCell)
                        {
                            Write(viewCell.View, text, indent + "  ");
                        }
                        else if (cell is TextCell textCell)
                        {
                            text.AppendLine($"{indent}  {textCell.Text} {textCell.Detail}");
                        }
                    }
                    return;
                case CarouselView.FormsPlugin.Abstractions.CarouselViewControl carousel:
                    text.AppendLine($"{indent}carousel{(carousel.ShowIndicators ? " with indicators" : "")}:");
                    foreach (var item in carousel.ItemsSource?.OfType<View>() ?? Enumerable.Empty<View>())
                    {
                        Write(item, text, indent + "  ");
                    }
                    return;
                case Xamarin.Forms.Maps.Map map:
                    WriteMap(map, text, indent);
                    return;
            }
            if (line == null && number != "")
            {
                line = FirstText(element) ?? Descendants(element).OfType<CachedImage>().Where(i => i.IsVisible).Select(i => "image: " + Describe(i.Source)).FirstOrDefault();
            }
            if (line != null || number != "")
            {
                text.AppendLine(indent + number + line?.Replace("\n", "\n" + indent + "  "));
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Write(child, text, indent);
            }
        }

        /// <summary>
        /// The first visible text inside an element, on one line: what a tappable area shows.
        /// </summary>
        static string FirstText(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
            {
                return null;
            }
            if (element is Label label && !string.IsNullOrWhiteSpace(label.Text ?? label.FormattedText?.ToString()))
            {
                return (label.Text ?? label.FormattedText.ToString()).Replace('\n', ' ').Trim();
            }
            return ((IElementController)element).LogicalChildren.Select(FirstText).FirstOrDefault(t => t != null);
        }

        static string Describe(ImageSource source)
        {
            switch (source)
            {
                case UriImageSource uri: return uri.Uri?.ToString();
                case FileImageSource file: return file.File;
                case StreamImageSource _: return "(stream)";
                case EmbeddedResourceImageSource resource: return resource.Uri?.ToString();
                default: return source?.ToString();
            }
        }

        void WriteMap(Xamarin.Forms.Maps.Map map, StringBuilder text, string indent)
        {
            var region = map.VisibleRegion;
            text.AppendLine($"{indent}map ({map.MapType}){(region != null ? $" at {region.Center.Latitude:0.####}, {region.Center.Longitude:0.####}" : "")}:");
            if (!_renderers.TryGetValue(map, out var renderer) || renderer.Map == null)
            {
                return;
            }
            renderer.UpdateCamera();
            var googleMap = renderer.Map;
            foreach (var polyline in googleMap.Polylines.ToList())
            {
                text.AppendLine($"{indent}  {Tappable(() => googleMap.TapPolyline(polyline))}polyline {polyline.Id}: {polyline.Points.Count} points");
            }
            foreach (var marker in googleMap.Markers.ToList())
            {
                if (marker.Alpha > 0)
                {
                    text.AppendLine($"{indent}  {Tappable(() => googleMap.TapMarker(marker))}marker: {marker.Title}");
                }
                if (marker.IsInfoWindowShown)
                {
                    text.AppendLine($"{indent}  {Tappable(() => googleMap.TapInfoWindow(marker))}info window: {marker.Title}");
                }
            }
        }
    }
}
