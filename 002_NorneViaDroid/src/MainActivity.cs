/*
 * Starts the app on Android. The launcher activity initialises Xamarin.Forms, the current-activity
 * plugin and Toolkit with itself and its saved state. It then loads App with an
 * AndroidInitializer, which maps four device-service interfaces to Android classes.
 */
using Android.App;
using Android.OS;
using Plugin.CurrentActivity;
using Prism;
using Prism.Ioc;
using NorneVia.DeviceManagers;
using NorneVia.Droid.DeviceManagers;
using NorneVia.Localization;

namespace NorneVia.Droid
{
    [Activity(Label = "NorneVia", MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            global::Xamarin.Forms.Forms.Init(this, bundle);
            CrossCurrentActivity.Current.Init(this, bundle);
            Toolkit.Init(this, bundle);

            // App is built only after the Init calls, because Xamarin.Forms needs Forms.Init
            // before an Application is created.
            LoadApplication(new App(new AndroidInitializer()));
        }
    }

    /// <summary>
    /// Registers the Android device services before the app registers its own types.
    /// </summary>
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<ISQLite, SQLiteAndroid>();
            containerRegistry.Register<ILocalize, Localize>();
            containerRegistry.Register<IFileManager, FileManager>();
            containerRegistry.Register<IMemoryService, AndroidMemoryService>();
        }
    }
}
