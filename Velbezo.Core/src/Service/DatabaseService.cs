using System;
using System.IO;
using SQLite;

namespace Velbezo.Core.Service
{
    /// <summary>
    /// Opens the app's one SQLite database file, Velbezo/velbezo.db3 under the user's local
    /// application data.
    /// </summary>
    public class DatabaseService : IDatabaseService
    {
        public SQLiteConnection Connection { get; }

        public DatabaseService()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Velbezo");
            Directory.CreateDirectory(folder);
            Connection = new SQLiteConnection(Path.Combine(folder, "velbezo.db3"));
        }
    }
}
