/*
 * Platform contract for file storage: a base path and a local path for a file name.
 */
namespace NorneVia.DeviceManagers
{
    public interface IFileManager
    {
        string GetPath();
        string GetLocalFilePath(string filename);
    }
}
