// Stand-in for the three Xamarin.Essentials members NorneVia reads (the served package throws off
// a phone): the app version, the device model and the display, set by the phone stand-in.
namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString { get; set; } = typeof(AppInfo).Assembly.GetName().Version.ToString(3);
    }

    public static class DeviceInfo
    {
        public static string Model { get; set; } = "Phone stand-in";
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1080, 1920, 2.625);
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }
}
