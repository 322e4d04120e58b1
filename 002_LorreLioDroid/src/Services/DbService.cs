/*
 * Provides one shared SQLite connection over a database file in the app's personal folder, along
 * with helpers to read, check, delete and refresh that file. Path and the connection are static,
 * so every instance shares them. Path is filled in on first Db access unless SetPath has already
 * set it, and the connection is opened once and then reused.
 */
using LorreLio.Interfaces;
using SQLite;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace LorreLio.Droid.Services
{
    public class DbService : IDBService
    {
        public static string Path;
        private static SQLiteConnection _db;
        public SQLiteConnection Db
        {
            get
            {
                if (string.IsNullOrEmpty(Path))
                {
                    string sqliteFilename = "syncDb.db3";
                    string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal); // Documents folder

                    Path = System.IO.Path.Combine(documentsPath, sqliteFilename);
                    Directory.CreateDirectory(documentsPath);
                }

                if (_db != null) return _db;

                _db = new SQLiteConnection(Path);
                // Turning synchronous off lets SQLite skip waiting for writes to reach storage,
                // trading durability on power loss for speed.
                _db.Execute("PRAGMA synchronous = OFF");
                return _db;
            }
        }

        private async Task UpdateDb()
        {
            using (var client = new HttpClient())
            using (var response = await client.GetAsync("https://sync-service.example/syncdb.zip"))
            {
                var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                File.WriteAllBytes(Path, bytes);
            }
        }

        public byte[] GetDatabaseFile() => File.ReadAllBytes(Path);

        public bool TableExists<T>()
        {
            try
            {
                string query = "SELECT name FROM sqlite_master WHERE type='table' AND name=?";
                // Looks up the type's class name in SQLite's schema table. ExecuteScalar yields
                // null when no row matches, and any exception also reports false.
                var tableName = _db.CreateCommand(query, typeof(T).Name).ExecuteScalar<string>();
                return tableName != null;
            }
            catch (Exception ex)
            {
                return false;
            }            
        }
        
        public void SetPath(string path)
        {
            Path = path;
        }

        public void DeleteDatabase()
        {
            if (File.Exists(Path))
            {
                File.Delete(Path);
                // A fresh connection on the same path replaces the shared one, so later Db calls
                // use the newly created file.
                _db = new SQLiteConnection(Path);
            }
        }

        public void UpdateDatabase()
        {
            LorreLio.Helpers.DatabaseUpdateHelper.UpdateDatabase();
        }
    }
}
