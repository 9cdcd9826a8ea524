/*
 * Holds the async connection the caller supplies, which derived repositories query through.
 */
using SQLite;

namespace Velbezo.Data.Repository
{
	public class BaseRepository
	{
		protected SQLite.SQLiteAsyncConnection Connection { get; set; }

		public BaseRepository(SQLiteAsyncConnection connection)
		{
			Connection = connection;
		}
	}
}
