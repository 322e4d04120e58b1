/*
 * Declares access to a SQLite connection, with table checks, path setup, database update and
 * deletion, and export of the raw file.
 */
using SQLite;

namespace LorreLio.Interfaces
{
    public interface IDBService
    {
        SQLiteConnection Db { get; }
        bool TableExists<T>();
        void SetPath(string path);
        void UpdateDatabase();
        void DeleteDatabase();
        byte[] GetDatabaseFile();
    }
}
