using Microsoft.AppCenter.Crashes;
using LorreLio.Interfaces;
using Plugin.Media.Abstractions;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorreLio.Database
{
    //Base Repository for the Database Objects
    public abstract class DbRepositoryBase<T> where T : class, IEntity, new()
    {
        /// <summary>
        /// The event is static per closed generic type, so subscribers to one entity's repository
        /// see only that entity's changes, from every instance.
        /// </summary>
        public delegate Task<bool> ComponentChangedDelegate(Guid changed);
        public static event ComponentChangedDelegate OnComponentChanged;

        //Main DB Service
        public IDBService DBServ { get { return App.DBService; } }


        //Create a Generic Table
        public void CreateTable<T1>()
        {
            if (!DBServ.TableExists<T1>())
                DBServ.Db.CreateTable<T1>();
        }
        //List All
        public IEnumerable<T> ListAll()
        {
            if (!DBServ.TableExists<T>())
                DBServ.Db.CreateTable<T>();

              return DBServ.Db.Table<T>();
        }

        //List Objects
        public IEnumerable<T> List()
        {
            if (!DBServ.TableExists<T>())
                DBServ.Db.CreateTable<T>();

            // Soft-deleted and archived rows are hidden here, and GetById goes through this, so it
            // returns null for either.
            return DBServ.Db.Table<T>().Where(c => c.Delete == false && c.Archived== false);
        }

        //List objects that are not deleted, archived ones included
        public IEnumerable<T> ListArchived()
        {
            if (!DBServ.TableExists<T>())
                DBServ.Db.CreateTable<T>();

            return DBServ.Db.Table<T>().Where(c => c.Delete == false);
        }

        /// <summary>
        /// A Func (not an Expression) binds to LINQ-to-objects, so every row is read and the
        /// predicate runs in memory.
        /// </summary>
        public IEnumerable<T> CustomList(Func<T, bool> predicate)
        {
            if (!DBServ.TableExists<T>())
                DBServ.Db.CreateTable<T>();

            return DBServ.Db.Table<T>().Where(predicate);
        }
        //Get Object by UUID
        public T GetById(Guid id)
        {
            return List().FirstOrDefault(entity => entity.UUID == id);
        }

        //Create a New Object
        public Guid Insert(T entity)
        {
            bool Done = false;
            int j = 0;
            // Each failure is reported to Crashes and retried at once with no delay; the 101st
            // failed attempt rethrows. Insert, InsertOrReplace, Update and Delete share this
            // pattern.
            while (!Done)
            {
                j++;
                try
                {
                    if (!DBServ.TableExists<T>())
                        DBServ.Db.CreateTable<T>();

                    // UUID is nullable; a caller-supplied id is kept and only a missing one is
                    // generated.
                    if (entity.UUID == null) { 
                        entity.UUID = Guid.NewGuid();
                    }
                    DBServ.Db.Insert(entity);

                    Done = true;

                    // Raised only after a successful write. The returned task is not awaited, so
                    // the write returns without waiting for handlers.
                    if (OnComponentChanged != null)
                        OnComponentChanged((Guid)entity.UUID);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    if (j > 100)// I don't like this little fix but at least it would stop the app from locking up and it seems to work as the app won't Crash..
                        throw ex;
                }
            }
            return (Guid)entity.UUID;
        }

        /// <summary>
        /// Unlike Insert, this neither creates the table, assigns UUIDs nor raises
        /// OnComponentChanged.
        /// </summary>
        public void InsertAll(IEnumerable<T> entities)
        {
            DBServ.Db.InsertAll(entities);
        }

        //Create or Update an Object
        public int InsertOrReplace(T entity, bool setAsUpdated = true)
        {
            int result = 0;
            bool Done = false;
            int j = 0;
            while (!Done)
            {
                j++;
                try
                {
                    if (!DBServ.TableExists<T>())
                        DBServ.Db.CreateTable<T>();

                    if (entity.UUID == null)
                        entity.UUID = Guid.NewGuid();

                    // The Update flag is overwritten on every call; passing false stores the row
                    // with it cleared.
                    entity.Update = setAsUpdated;

                    result = DBServ.Db.InsertOrReplace(entity);

                    Done = true;

                    if (OnComponentChanged != null)
                        OnComponentChanged((Guid)entity.UUID);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    if (j > 100)// I don't like this little fix but at least it would stop the app from locking up and it seems to work as the app won't Crash..
                        throw ex;
                }
            }
            return result;
        }

        //Update
        public int Update(T entity, bool setAsUpdated = true)
        {
            int result = 0;
            bool Done = false;
            int j = 0;
            while (!Done)
            {
                j++;
                try
                {
                    if (!DBServ.TableExists<T>())
                        DBServ.Db.CreateTable<T>();

                    entity.Update = setAsUpdated;

                    // Returns the number of rows changed, 0 when no row has this primary key.
                    result = DBServ.Db.Update(entity);

                    Done = true;

                    if (OnComponentChanged != null)
                        OnComponentChanged((Guid)entity.UUID);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    if (j > 100)// I don't like this little fix but at least it would stop the app from locking up and it seems to work as the app won't Crash..
                        throw ex;
                }
            }
            return result;
        }
        //Delete Object with given UUID
        public int Delete(Guid id)
        {
            if (!DBServ.TableExists<T>())
                DBServ.Db.CreateTable<T>();
            int result = 0;
            bool Done = false;
            int j = 0;
            while (!Done)
            {
                j++;
                try
                {
                    // This removes the row by primary key, unlike List and ListArchived, which
                    // only filter on the Delete flag.
                    result = DBServ.Db.Delete<T>(id);
                    Done = true;

                    if (OnComponentChanged != null)
                        OnComponentChanged(id);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    if (j > 100)// I don't like this little fix but at least it would stop the app from locking up and it seems to work as the app won't Crash..
                        throw ex;
                }
            }
            return result;
        }
        //Delete the given object
        public int DeleteObject(Object id)
        {
            if (!DBServ.TableExists<T>())
                DBServ.Db.CreateTable<T>();
            // No change event is raised here, unlike Delete(Guid).
            int result = DBServ.Db.Delete(id);

            return result;
        }


        //Delete all objects
        public void DeleteAll()
        {
            if (!DBServ.TableExists<T>())
                DBServ.Db.CreateTable<T>();

            DBServ.Db.DeleteAll<T>();

            // Guid.Empty tells handlers that the whole table changed rather than one entity.
            if (OnComponentChanged != null)
                OnComponentChanged(Guid.Empty);
        }

        public int UpgradeDatabase(string tableName, string columnName)
        {
            var tableInfo = DBServ.Db.GetTableInfo(tableName);
            // Only the columns are read from tableName; the table dropped is always T's own.
            // Returns 1 when the column exists or no table info came back.
            if (tableInfo != null && !tableInfo.Any(t => t.Name == columnName))
            {
                var result = DBServ.Db.DropTable<T>();
                return result;
            }
            return 1;
        }

        public void RefreshTableColumns()
        {
            // sqlite-net CreateTable on an existing table adds any new model columns, so this
            // refreshes their schemas without losing rows.
            DBServ.Db.CreateTable<Models.Signature>();
            DBServ.Db.CreateTable<Models.PropertyRoomInventory>();
            DBServ.Db.CreateTable<Models.PropertyRooms>();
            DBServ.Db.CreateTable<Models.Property>();
        }
    }
}
