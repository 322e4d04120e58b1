/*
 * Storage contract for PropertyRooms records keyed by Guid. ListAll and List are separate queries,
 * and setAsUpdated defaults to true on InsertOrReplace and Update.
 */
using LorreLio.Models;
using System;
using System.Collections.Generic;

namespace LorreLio.Interfaces
{
    public interface IRoomRepository
    {

        IEnumerable<PropertyRooms> ListAll();
        IEnumerable<PropertyRooms> List();
        PropertyRooms GetById(Guid id);
        Guid Insert(PropertyRooms entity);
        int InsertOrReplace(PropertyRooms entity, bool setAsUpdated = true);
        int Update(PropertyRooms entity, bool setAsUpdated = true);
        int Delete(Guid id);
        int DeleteObject(object id);
        void DeleteAll();
    }
}
