/*
 * Registers an Android file-path service with the Xamarin.Forms DependencyService; both methods
 * resolve the app's Personal special folder, and GetLocalFilePath appends a file name to it with
 * Path.Combine.
 */
using NorneVia.DeviceManagers;
using System;
using System.IO;
using Xamarin.Forms;

[assembly: Dependency(typeof(NorneVia.Droid.DeviceManagers.FileManager))]

namespace NorneVia.Droid.DeviceManagers
{
    public class FileManager : IFileManager
    {
        public FileManager()
        {
        }

        public string GetPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        public string GetLocalFilePath(string filename)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename);
        }
    }
}
