/*
 * Keeps the activity given to Init in a static property for later access.
 */
namespace NorneVia.Droid
{
	public static class Toolkit
	{
		public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
		{
			Activity = activity;
		}

		public static global::Android.App.Activity Activity { get; private set; }
	}
}
