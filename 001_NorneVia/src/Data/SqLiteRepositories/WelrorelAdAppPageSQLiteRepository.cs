/*
 * SQLite-backed storage for WelrorelAdAppPage rows; all behaviour comes from
 * SQLiteDataRepositoryBase, which receives the ISQLite provider passed to the constructor.
 */
namespace NorneVia.Data.SqLiteRepositories {
	public class WelrorelAdAppPageSQLiteRepository: NorneVia.Data.Abstractions.SQLiteDataRepositoryBase<NorneVia.Models.WelrorelAdAppPage>, NorneVia.Data.Abstractions.RepositoryInterfaces.IWelrorelAdAppPageRepository, NorneVia.Data.Abstractions.IDataRepository<NorneVia.Models.WelrorelAdAppPage>, NorneVia.Data.Abstractions.IDataRepository {
		public WelrorelAdAppPageSQLiteRepository (NorneVia.DeviceManagers.ISQLite sqLite) : base(sqLite) {
		}
	}
}
