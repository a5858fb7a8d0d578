/*
 * Static endpoint settings for WELRORELService: two base URLs and relative API paths that are
 * appended to them.
 */
namespace NorneVia.Services
{
    public class WelrorelApiSettings
    {
        /// <summary>
        /// Primary base URL, prefixed to every relative path; it is mutable and ends in '/', so the
        /// paths below need no leading slash.
        /// </summary>
        public static string RestApiUrl1 = "https://api.bikeroutes.example/";
        /// <summary>
        /// Secondary base URL; while it is empty or whitespace, TryGetData rethrows the first
        /// failure instead of retrying.
        /// </summary>
        public static string RestApiUrl2 = "";
        /// <summary>
        /// Has three positional placeholders: a path segment, then the lang and cust query values.
        /// </summary>
        public static string ShareRouteUrlTemplate = "https://api.bikeroutes.example/public/shareroutes/{0}?lang={1}&cust={2}";
        /// <summary>
        /// Relative paths like this one are joined directly to a base URL, with the customer query
        /// added by GetDataAsync.
        /// </summary>
        public static readonly string ImageDownloadUrl = "api/image/download";
        public static readonly string WelrorelAdAppPageUrl = "api/welrorelAdAppPage";
        public static readonly string WelrorelAdUrl = "api/welrorelAd";
        public static readonly string WelrorelAdLogUrl = "api/welrorelAdLog";
        public static readonly string CustomerRegionNewsFeedUrl = "api/customerRegionNewsFeed";
        public static readonly string ImageUrl = "api/image";
        public static readonly string PointOfInterestUrl = "api/pointOfInterest";
        public static readonly string PointOfInterestImageUrl = "api/pointOfInterestImage";
        public static readonly string PointOfInterestPoiTypeUrl = "api/pointofinterestpoitype";

        public static readonly string RegionUrl = "api/region";
        public static readonly string RegionRouteUrl = "api/regionRoute";
        public static readonly string RouteUrl = "api/route";
        public static readonly string RouteImageUrl = "api/routeImage";
        public static readonly string RoutePointUrl = "api/routePoint";
        public static readonly string RegionRoutePoiUrl = "api/regionRoutePoi";
        public static readonly string NewsFeedUrl = "api/newsfeed";
        public static readonly string NewsFeedImageUrl = "api/newsfeedImage";
        public static readonly string CustomerUrl = "api/customer";
        public static readonly string CustomerRegionUrl = "api/customerRegion";

        public static readonly string Poii18nUrl = "api/poii18n";
        public static readonly string Routei18nUrl = "api/routei18n";
        public static readonly string NewsFeedi18nUrl = "api/newsfeedi18n";
        public static readonly string Customeri18nUrl = "api/customeri18n";
    }
}
