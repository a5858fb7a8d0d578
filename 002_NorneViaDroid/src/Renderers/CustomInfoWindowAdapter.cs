/*
 * Builds a custom info window for Google Maps markers from the CustomInfoWindow layout, filling a
 * title and a content text view from the marker and setting a cycling icon.
 */
namespace NorneVia.Droid.Renderers
{
	class CustomInfoWindowAdapter : global::Java.Lang.Object, global::Android.Gms.Maps.GoogleMap.IInfoWindowAdapter
    {
        private readonly global::Android.Content.Context _context;

		public CustomInfoWindowAdapter(global::Android.Content.Context context)
            : base()
        {
            this._context = context;
        }

		public global::Android.Views.View GetInfoContents(global::Android.Gms.Maps.Model.Marker marker)
        {
			// Google Maps asks for contents only when GetInfoWindow returns null, and
			// GetInfoWindow below returns an inflated view.
			return null;
        }

		public global::Android.Views.View GetInfoWindow(global::Android.Gms.Maps.Model.Marker marker)
        {
            var view = ((global::Android.Views.LayoutInflater)_context.GetSystemService(global::Android.Content.Context.LayoutInflaterService)).Inflate(Resource.Layout.CustomInfoWindow, null, false);
            view.FindViewById<global::Android.Widget.TextView>(Resource.Id.lblPinTitle).Text = marker.Title;
			var txtSnippet = view.FindViewById<global::Android.Widget.TextView>(Resource.Id.lblPinContent);
			if(txtSnippet != null)
			{
				txtSnippet.Text = marker.Snippet;
				// An empty or whitespace snippet hides the content line with Gone, so it takes up
				// no space and leaves no blank row.
				txtSnippet.Visibility = string.IsNullOrWhiteSpace(marker.Snippet) ? global::Android.Views.ViewStates.Gone : global::Android.Views.ViewStates.Visible;
			}
			view.FindViewById<global::Android.Widget.ImageView>(Resource.Id.cyclingIcon).SetImageResource(Resource.Drawable.cyclingIcon);
			return view;
        }
    }
}
