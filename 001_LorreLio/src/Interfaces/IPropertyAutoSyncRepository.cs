/*
 * Declares storage for PropertyAutoSync records. Lookup uses a property id paired with a user id,
 * and the store also offers listing, insert-or-replace and deletion.
 */
using System;
using System.Collections.Generic;
using LorreLio.Models;

namespace LorreLio.Interfaces
{
    public interface IPropertyAutoSyncRepository
    {
        PropertyAutoSync GetByPropertyId(Guid id, Guid userId);

        IEnumerable<PropertyAutoSync> List();

        /// <summary>
        /// setAsUpdated defaults to true when a caller leaves it out.
        /// </summary>
        int InsertOrReplace(PropertyAutoSync entity, bool setAsUpdated = true);

        int DeleteObject(object id);

        void DeleteAll();
    }
}
