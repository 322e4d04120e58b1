/*
 * Storage contract for RestrictedAccessFlag records keyed by Guid. Insert returns the new Guid,
 * and InsertOrReplace and Update default setAsUpdated to true.
 */
using LorreLio.Models;
using System;
using System.Collections.Generic;

namespace LorreLio.Interfaces
{
    public interface IRestrictedAccessFlagsRepository
    {

        IEnumerable<RestrictedAccessFlag> List();

        RestrictedAccessFlag GetById(Guid id);
        Guid Insert(RestrictedAccessFlag entity);
        int InsertOrReplace(RestrictedAccessFlag entity, bool setAsUpdated = true);
        int Update(RestrictedAccessFlag entity, bool setAsUpdated = true);
        int Delete(Guid id);
        int DeleteObject(object id);
        void DeleteAll();
    }
}
