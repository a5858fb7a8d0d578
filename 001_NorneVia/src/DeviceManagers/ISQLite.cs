/*
 * Platform contract that supplies the file path of the SQLite database.
 */
namespace NorneVia.DeviceManagers
{
    public interface ISQLite
    {
        string GetDatabasePath();
    }
}
