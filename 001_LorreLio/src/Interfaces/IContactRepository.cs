using System;
using System.Collections.Generic;
using LorreLio.Models;

namespace LorreLio.Interfaces
{
    /// <summary>
    /// setAsUpdated defaults to true on InsertOrReplace and Update, so leaving it out marks the
    /// contact ready to sync. Insert has no such flag.
    /// </summary>
    public interface IContactRepository
    {
        /// <summary>
        /// Returned as IEnumerable, so callers cannot assume a materialised list.
        /// </summary>
        IEnumerable<PropertyContact> List();
        IEnumerable<PropertyContact> ListAll();

        /// <summary>
        /// Looks up by a non-nullable Guid, so callers must hold a real id before asking.
        /// </summary>
        PropertyContact GetById(Guid id);

        /// <summary>
        /// Inserts the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>The new ID if inserted.</returns>
        Guid Insert(PropertyContact entity);

        /// <summary>
        /// Inserts or replaces the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="setAsUpdated">If set to true we will set the record as ready to sync.</param>
        /// <returns>How many records were effected.</returns>
        int InsertOrReplace(PropertyContact entity, bool setAsUpdated = true);

        /// <summary>
        /// Replaces the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="setAsUpdated">If set to true we will set the record as ready to sync.</param>
        /// <returns>How many records were effected.</returns>
        int Update(PropertyContact entity, bool setAsUpdated = true);

        /// <summary>
        /// Deletes the specified ID.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <returns>How many records were effected.</returns>
        int Delete(Guid id);

        /// <summary>
        /// Deletes the specified entity.
        /// </summary>
        /// <param name="id">The entity.</param>
        /// <returns>How many records were effected.</returns>
        int DeleteObject(object id);

        /// <summary>
        /// Deletes all.
        /// </summary>
        void DeleteAll();
    }
}
