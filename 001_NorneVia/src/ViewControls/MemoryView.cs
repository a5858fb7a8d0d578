/*
 * Shows used, total and maximum memory from the memory service in megabytes, turning the text red
 * once Usage() exceeds 0.80. The service is fetched only when Settings.ShowMemoryView is on;
 * otherwise memory stays null and each refresh only blanks the label. The GC handler forces a
 * collection and waits for finalizers before refreshing, so freed memory shows in the figures.
 */
using System;
using NorneVia.DeviceManagers;
using NorneVia.Helpers;
using NorneVia.ViewModels;
using Xamarin.Forms.Xaml;

namespace NorneVia.ViewControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemoryView : Xamarin.Forms.ContentView
    {
        readonly IMemoryService memory;
        /// <summary>
        /// 1048576 is 1024 * 1024, so 524288000 bytes divides to 500.
        /// </summary>
        private double MB = 1048576;

        public MemoryView()
        {
            InitializeComponent();

            if (Settings.ShowMemoryView)
            {
                memory = Xamarin.Forms.DependencyService.Get<IMemoryService>();
                RefreshScreen();
            }
        }

        protected void HandleClicked(object sender, EventArgs e)
        {
            RefreshScreen();
        }

        protected void GCCollectClicked(object sender, EventArgs e)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            RefreshScreen();
        }

        private void RefreshScreen()
        {
            // clear the text
            UsedMemory.Text = "";
            UsedMemory.TextColor = Xamarin.Forms.Color.Black;

            if (memory == null)
                return;
            var info = memory.GetInfo();

            if (info == null)
                return;

            UsedMemory.Text = string.Format("{0:N}/{1:N} ({2:N})", info.UsedMemory / MB, info.TotalMemory / MB, info.MaxMemory / MB);

            if (info.Usage() > 0.80)
            {
                UsedMemory.TextColor = Xamarin.Forms.Color.Red;
            }
        }
    }
}
