/*
 * Storage contract for PropertyRoomInventory records keyed by Guid. Besides ListAll and List it
 * offers CustomList. CustomList's predicate is a compiled Func delegate, not an expression tree,
 * and setAsUpdated defaults to true.
 */
using LorreLio.Models;
using System;
using System.Collections.Generic;

namespace LorreLio.Interfaces
{
    public interface IRoomInventoryRepository
    {
        IEnumerable<PropertyRoomInventory> ListAll();
        IEnumerable<PropertyRoomInventory> List();
        IEnumerable<PropertyRoomInventory> CustomList(Func<PropertyRoomInventory, bool> predicate);

        PropertyRoomInventory GetById(Guid id);
        Guid Insert(PropertyRoomInventory entity);
        int InsertOrReplace(PropertyRoomInventory entity, bool setAsUpdated = true);
        int Update(PropertyRoomInventory entity, bool setAsUpdated = true);
        int Delete(Guid id);
        int DeleteObject(object id);
        void DeleteAll();
    }
}
