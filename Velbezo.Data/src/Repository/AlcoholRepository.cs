/*
 * Reads and writes AlcoholEntity rows over the shared sqlite-net connection, and the write methods
 * report success only when exactly one row was affected.
 */
using Velbezo.Data.Entity;
using Velbezo.Data.Enums;

namespace Velbezo.Data.Repository
{
	public class AlcoholRepository : BaseRepository, IAlcoholRepository
	{
		public AlcoholRepository(SQLite.SQLiteAsyncConnection connection) : base(connection)
		{
		}

		/// <summary>
		/// Completes with null when no row has the given id.
		/// </summary>
		public async Task<AlcoholEntity> Get(Guid id) =>
			await Connection.Table<AlcoholEntity>()
			.FirstOrDefaultAsync(x => x.Id == id);

		public async Task<List<AlcoholEntity>> GetAll(bool onlyCustomAlcohols = false)
		{
			// Loads every row first, then keeps only the custom ones in memory.
			var result = await Connection.Table<AlcoholEntity>().ToListAsync();

			if (onlyCustomAlcohols)
			{
				result = result.Where(x => x.IsCustom).ToList();
			}
			return result;
		}

		public async Task<bool> Add(AlcoholEntity alcohol) =>
			await Connection.InsertAsync(alcohol) == 1;

		public async Task<bool> Update(AlcoholEntity alcohol) =>
			await Connection.UpdateAsync(alcohol) == 1;

		/// <summary>
		/// Deletes by primary key and returns false when no row has that id.
		/// </summary>
		public async Task<bool> Delete(Guid id) =>
			await Connection.DeleteAsync<AlcoholEntity>(id) == 1;
	}
}
