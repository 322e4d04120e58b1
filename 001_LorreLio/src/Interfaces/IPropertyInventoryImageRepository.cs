using System;
using System.Collections.Generic;
using LorreLio.Models;

namespace LorreLio.Interfaces
{
    /// <summary>
    /// Here Insert takes setAsUpdated, defaulting to true, but Update takes none. So an update
    /// cannot choose whether the record is marked ready to sync.
    /// </summary>
    public interface IPropertyInventoryImageRepository
    {
        /// <summary>
        /// Returned as IEnumerable, so callers cannot assume a materialised list.
        /// </summary>
        IEnumerable<PropertyInventoryImage> List();

        /// <summary>
        /// Looks up by a non-nullable Guid, so callers must hold a real id before asking.
        /// </summary>
        PropertyInventoryImage GetById(Guid id);

        /// <summary>
        /// Inserts the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="setAsUpdated">If set to true we will set the record as ready to sync.</param>
        /// <returns>The new ID if inserted.</returns>
        Guid Insert(PropertyInventoryImage entity, bool setAsUpdated = true);

        /// <summary>
        /// Inserts or replaces the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="setAsUpdated">If set to true we will set the record as ready to sync.</param>
        /// <returns>How many records were effected.</returns>
        int InsertOrReplace(PropertyInventoryImage entity, bool setAsUpdated = true);

        /// <summary>
        /// Replaces the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>How many records were effected.</returns>
        int Update(PropertyInventoryImage entity);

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
