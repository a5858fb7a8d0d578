/*
 * App-wide constants and switchable globals: database file name and version, logging and debug
 * flags, the customer this build serves, and id tables for customers, row states, app pages, push
 * payload keys and ad associations.
 */
namespace NorneVia.Helpers {
	public static class Settings {
		public const string DBFileName = "NorneVia.db";
		public const long DBVersion = 185L;
		public const string DbVersionFile = "DbVersion.txt";
		public static NorneVia.Common.ModelContracts.MessageType MinLogLevel = default(NorneVia.Common.ModelContracts.MessageType);
		public static bool LogToDB = false;
		public static bool ShowLogNotifications = false;
		public static bool ShowMemoryView = false;
		public static bool IsDebugMode = false;
		/// <summary>
		/// Equals BelmeTra in AppCustomers below; ServiceLocator loads this customer and its
		/// translation.
		/// </summary>
		public static int AppCustomerId = 5;
		public static string RestApiKey = "YOUR_REST_API_KEY";
		public static string AppCenterAndroidAppSecret = "YOUR_APPCENTER_ANDROID_SECRET";
		public static string AppCenterIOSAppSecret = "";
		public static string BuildDate = "10.07.2019 16:09";
		public static class AppCustomers {
			public static int JALVITO = 1;
			public static int ObdeTo = 2;
			public static int TELLEVO = 3;
			public static int TORDENIA = 4;
			public static int BelmeTra = 5;
			public static int NorriTix = 7;
		}
		/// <summary>
		/// SyncManager compares each fetched row's RowState with DELETED and removes those rows
		/// locally instead of upserting them.
		/// </summary>
		public static class RowState {
			public static int ACTIVE = 1;
			public static int SUSSPENDED = 2;
			public static int DELETED = 3;
		}
		public static class AppPages {
			public static int Regions = 1;
			public static int Routes = 2;
			public static int Pois = 3;
			public static int Newsfeeds = 4;
		}
		public static class PushDataKeys {
			public static string RouteId = "routeId";
			public static string PoiId = "poiId";
			public static string NewsFeedId = "newsFeedId";
			public static string WelrorelAdId = "welrorelAdId";
			public static string Message = "message";
			public static string Title = "title";
		}
		public static class WelrorelAdAssociations {
			public static int Route = 1;
			public static int Poi = 2;
			public static int Newsfeed = 3;
		}
	}
}
