/*
 * Storage contract for PropertyReport records keyed by Guid. ListArchived sits beside List as a
 * separate query. Insert returns the new Guid, and setAsUpdated defaults to true.
 */
using LorreLio.Models;
using System;
using System.Collections.Generic;

namespace LorreLio.Interfaces
{
    public interface IReportRepository
    {
        IEnumerable<PropertyReport> ListArchived();
        IEnumerable<PropertyReport> List();
        PropertyReport GetById(Guid id);
        Guid Insert(PropertyReport entity);
        int InsertOrReplace(PropertyReport entity, bool setAsUpdated = true);
        int Update(PropertyReport entity, bool setAsUpdated = true);
        int Delete(Guid id);
        int DeleteObject(object id);
        void DeleteAll();
    }
}
