/*
 * Exposes a single SQLite-net SQLiteConnection for data access.
 */
using SQLite;

namespace Velbezo.Core.Service
{
    public interface IDatabaseService
    {
        SQLiteConnection Connection { get; }
    }
}
