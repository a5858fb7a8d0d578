/*
 * Returns the SQLite database path on Android, first copying the database bundled as a raw
 * resource into the documents folder if the file is missing or a separate version file holds a
 * value below 186. The version is written only after the copy completes, so a copy that throws is
 * repeated on the next call.
 */
using NorneVia.DeviceManagers;
using NorneVia.Helpers;
using Plugin.CurrentActivity;
using System;
using System.IO;

namespace NorneVia.Droid.DeviceManagers
{
    public class SQLiteAndroid : ISQLite
    {
        public string GetDatabasePath()
        {
            string docs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string versionPath = Path.Combine(docs, Settings.DbVersionFile);
            string path = Path.Combine(docs, Settings.DBFileName);
           
            // A missing version file reads as -1 and unparsable text as 0, so either one forces a
            // fresh copy.
            if (!File.Exists(path) || GetDbVersion(versionPath) < 186)
            {
                using (var readStream = CrossCurrentActivity.Current.Activity.Resources.OpenRawResource(Resource.Raw.NorneVia))
                {
                    // FileMode.Create truncates any existing database, so its previous contents
                    // are lost.
                    using (var writeStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                    {
                        CopyFile(readStream, writeStream);
                    }
                }
                SetDbVersion(versionPath, 186);
            }
            return path;
        }
        private void CopyFile(Stream readStream, Stream writeStream)
        {
            using (BinaryReader reader = new BinaryReader(readStream))
            using (BinaryWriter writer = new BinaryWriter(writeStream))
            {
                byte[] buffer = new byte[2048];
                int bytesRead = 0;

                // Read returns 0 only at the end of the stream, and the last chunk can be shorter
                // than the buffer, so only bytesRead bytes are written.
                while ((bytesRead = reader.Read(buffer, 0, buffer.Length)) > 0)
                {
                    writer.Write(buffer, 0, bytesRead);
                }
            }
        }
        private int GetDbVersion(string path)
        {
            int version = -1;
            if (File.Exists(path))
            {
                int.TryParse(File.ReadAllText(path), out version);
            }
            return version;
        }
        private void SetDbVersion(string path, long newVersion)
        {
            // Any exception from the write is ignored, so GetDatabasePath still returns the path.
            try
            {
                File.WriteAllText(path, newVersion.ToString());
            }
            catch (Exception)
            {
            }
        }
    }
}
