/*
 * Delegate signatures for selection events; each hands the selected item (Route, Poi, NewsFeed or
 * WelrorelAd) to the handler and returns nothing.
 */
using NorneVia.Models;

namespace NorneVia.ViewControls
{
    public delegate void RouteSelectedEventHandler(Route route);
    public delegate void PoiSelectedEventHandler(Poi poi);
    public delegate void NewsFeedSelectedEventHandler(NewsFeed newsFeed);
    public delegate void WelrorelAdSelectedEventHandler(WelrorelAd welrorelAd);
}
