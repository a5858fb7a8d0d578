// Stand-in for Xamarin.Forms.Maps.Android.MapRenderer: binds a Forms map to the stand-in
// GoogleMap, turning its pins into markers and its visible region into the map's camera.
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms.Maps.Android
{
    public class MapRenderer : Java.Lang.Object, IOnMapReadyCallback
    {
        GoogleMap _nativeMap;

        public MapRenderer(global::Android.Content.Context context)
        {
        }

        public Map Element { get; private set; }

        protected MapView Control { get; } = new MapView();

        protected GoogleMap NativeMap
        {
            get => _nativeMap;
            set
            {
                _nativeMap = value;
                UpdateMarkers();
            }
        }

        /// <summary>
        /// The map the phone stand-in shows and taps.
        /// </summary>
        public GoogleMap Map => NativeMap;

        public void SetElement(Map element)
        {
            var old = Element;
            if (old != null)
            {
                old.PropertyChanged -= OnElementPropertyChanged;
                ((INotifyCollectionChanged)old.Pins).CollectionChanged -= OnPinsChanged;
            }
            Element = element;
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChanged;
                ((INotifyCollectionChanged)element.Pins).CollectionChanged += OnPinsChanged;
            }
            OnElementChanged(new ElementChangedEventArgs<Map>(old, element));
        }

        /// <summary>
        /// Keeps the camera on the region the element last moved to.
        /// </summary>
        public void UpdateCamera()
        {
            var region = Element?.VisibleRegion;
            if (NativeMap != null && region != null)
            {
                NativeMap.Projection = new Projection(new LatLng(region.Center.Latitude, region.Center.Longitude), region.Radius.Meters);
            }
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected virtual void OnMapReady(GoogleMap map)
        {
            NativeMap = map;
        }

        void IOnMapReadyCallback.OnMapReady(GoogleMap googleMap) => OnMapReady(googleMap);

        void OnPinsChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdateMarkers();

        /// <summary>
        /// One visible marker per pin; the renderer's own hidden markers stay.
        /// </summary>
        void UpdateMarkers()
        {
            if (NativeMap == null || Element == null)
            {
                return;
            }
            foreach (var marker in NativeMap.Markers.Where(m => m.Alpha > 0).ToList())
            {
                marker.Remove();
            }
            foreach (var pin in Element.Pins)
            {
                NativeMap.AddMarker(new MarkerOptions().SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude)).SetTitle(pin.Label));
            }
        }
    }
}
