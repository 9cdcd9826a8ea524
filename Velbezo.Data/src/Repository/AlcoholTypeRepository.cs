/*
 * Returns every drink category row, and each one's ignored Alcohols list stays unfilled.
 */
using Velbezo.Data.Entity;

namespace Velbezo.Data.Repository
{
	public class AlcoholTypeRepository : BaseRepository, IAlcoholTypeRepository
	{
		public AlcoholTypeRepository(SQLite.SQLiteAsyncConnection connection) : base(connection)
		{
		}

		public async Task<List<AlcoholTypeEntity>> GetAll() =>
			await Connection.Table<AlcoholTypeEntity>().ToListAsync();
	}
}
