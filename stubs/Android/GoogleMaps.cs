// Stand-in for Google Play services maps (Android.Gms.Maps, Android.Gms.Maps.Model): a map that
// keeps its polylines and markers and raises its click events when the phone stand-in taps them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Maps.Model;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class MapView : Java.Lang.Object
    {
        internal GoogleMap Map { get; } = new GoogleMap();

        /// <summary>
        /// The map is handed over on the main thread once the caller has returned, as on a phone.
        /// </summary>
        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => callback.OnMapReady(Map));
        }
    }

    public class GoogleMap : Java.Lang.Object
    {
        public interface IInfoWindowAdapter
        {
            Views.View GetInfoContents(Marker marker);
            Views.View GetInfoWindow(Marker marker);
        }

        public interface IOnMapLoadedCallback
        {
            void OnMapLoaded();
        }

        public class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(Marker marker) { Marker = marker; }
            public Marker Marker { get; }
        }

        public class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker) { Marker = marker; }
            public Marker Marker { get; }
        }

        public class PolylineClickEventArgs : EventArgs
        {
            public PolylineClickEventArgs(Polyline polyline) { Polyline = polyline; }
            public Polyline Polyline { get; }
        }

        int _nextId;

        public event EventHandler<MarkerClickEventArgs> MarkerClick;
        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;
        public event EventHandler<PolylineClickEventArgs> PolylineClick;

        public List<Polyline> Polylines { get; } = new List<Polyline>();
        public List<Marker> Markers { get; } = new List<Marker>();
        public IInfoWindowAdapter InfoWindowAdapter { get; private set; }
        /// <summary>
        /// A plain flag in this stub; Android throws SecurityException when this is set to true
        /// without location permission.
        /// </summary>
        public bool MyLocationEnabled { get; set; }

        /// <summary>
        /// What the camera shows; the map renderer keeps it on its element's visible region.
        /// </summary>
        public Projection Projection { get; set; } = new Projection(new LatLng(0, 0), 1000);

        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => InfoWindowAdapter = adapter;

        /// <summary>
        /// The map has nothing to download here, so it is loaded on the next turn of the main
        /// thread.
        /// </summary>
        public void SetOnMapLoadedCallback(IOnMapLoadedCallback callback) => Xamarin.Forms.Device.BeginInvokeOnMainThread(() => callback?.OnMapLoaded());

        public Polyline AddPolyline(PolylineOptions options)
        {
            var polyline = new Polyline(this, "pl" + _nextId++, options.Points.ToList()) { Clickable = options.IsClickable };
            Polylines.Add(polyline);
            return polyline;
        }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this) { Position = options.Position, Title = options.Title, Alpha = options.Alpha };
            Markers.Add(marker);
            return marker;
        }

        /// <summary>The phone stand-in's side: a tap on a polyline.</summary>
        public void TapPolyline(Polyline polyline) => PolylineClick?.Invoke(this, new PolylineClickEventArgs(polyline));

        /// <summary>The phone stand-in's side: a tap on a marker.</summary>
        public void TapMarker(Marker marker) => MarkerClick?.Invoke(this, new MarkerClickEventArgs(marker));

        /// <summary>The phone stand-in's side: a tap on a marker's open info window.</summary>
        public void TapInfoWindow(Marker marker) => InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(marker));
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            Southwest = southwest;
            Northeast = northeast;
        }

        public LatLng Southwest { get; }
        public LatLng Northeast { get; }
        public LatLng Center => new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2);
    }

    public class VisibleRegion : Java.Lang.Object
    {
        public VisibleRegion(LatLngBounds bounds) { LatLngBounds = bounds; }
        public LatLngBounds LatLngBounds { get; }
    }

    /// <summary>
    /// The region shown: a centre and the distance in metres to the nearest edge.
    /// </summary>
    public class Projection : Java.Lang.Object
    {
        public Projection(LatLng center, double radiusMeters)
        {
            // The bounds span radiusMeters each way, at 111320 m per degree of latitude and that
            // distance divided by the latitude's cosine (floored at 0.01) per degree of longitude;
            // for example, 1000 m at latitude 60 gives about 0.009° and 0.018°. Android derives
            // the region from the camera and the screen instead.
            double lat = radiusMeters / 111320d, lon = lat / Math.Max(0.01, Math.Cos(center.Latitude * Math.PI / 180));
            VisibleRegion = new VisibleRegion(new LatLngBounds(new LatLng(center.Latitude - lat, center.Longitude - lon), new LatLng(center.Latitude + lat, center.Longitude + lon)));
        }

        public VisibleRegion VisibleRegion { get; }
    }

    public class PolylineOptions : Java.Lang.Object
    {
        internal List<LatLng> Points { get; } = new List<LatLng>();
        internal bool IsClickable { get; private set; }

        public PolylineOptions Add(LatLng point)
        {
            Points.Add(point);
            return this;
        }

        public PolylineOptions Clickable(bool clickable)
        {
            IsClickable = clickable;
            return this;
        }
    }

    public class Polyline : Java.Lang.Object
    {
        readonly GoogleMap _map;

        internal Polyline(GoogleMap map, string id, IList<LatLng> points)
        {
            _map = map;
            Id = id;
            Points = points;
        }

        public string Id { get; }
        public int Color { get; set; }
        public float Width { get; set; }
        public float ZIndex { get; set; }
        public bool Clickable { get; set; }
        public IList<LatLng> Points { get; set; }

        public void Remove() => _map.Polylines.Remove(this);
    }

    public class MarkerOptions : Java.Lang.Object
    {
        internal float Alpha { get; private set; } = 1f;
        internal LatLng Position { get; private set; }
        internal string Title { get; private set; }

        public MarkerOptions SetAlpha(float alpha) { Alpha = alpha; return this; }
        /// <summary>
        /// The anchor is ignored in this stub, whereas Android places the info window by it.
        /// </summary>
        public MarkerOptions InfoWindowAnchor(float u, float v) => this;
        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
    }

    public class Marker : Java.Lang.Object
    {
        readonly GoogleMap _map;

        internal Marker(GoogleMap map)
        {
            _map = map;
        }

        public LatLng Position { get; set; }
        public string Title { get; set; }
        public string Snippet { get; set; }
        public float Alpha { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public bool IsInfoWindowShown { get; private set; }

        /// <summary>
        /// This stub only sets the flag: no adapter is asked for a view, and other markers' windows
        /// stay shown. Android draws the window and keeps one open at a time.
        /// </summary>
        public void ShowInfoWindow() => IsInfoWindowShown = true;

        public void HideInfoWindow() => IsInfoWindowShown = false;

        public void Remove() => _map.Markers.Remove(this);
    }

    public interface ITileProvider
    {
        Tile GetTile(int x, int y, int zoom);
    }

    public class Tile : Java.Lang.Object
    {
        public Tile(int width, int height, byte[] data)
        {
            Width = width;
            Height = height;
            Data = data;
        }

        public int Width { get; }
        public int Height { get; }
        public byte[] Data { get; }
    }

    public static class TileProvider
    {
        public static Tile NoTile { get; } = new Tile(-1, -1, null);
    }
}
