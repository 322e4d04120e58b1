/*
 * Storage contract for PropertyReportWearAndTear records keyed by Guid: list, lookup, and an
 * insert that returns a Guid. Replace, update and delete calls return an int, and setAsUpdated
 * defaults to true.
 */
using LorreLio.Models;
using System;
using System.Collections.Generic;

namespace LorreLio.Interfaces
{
    public interface IReportWearAndTearRepository
    {

        IEnumerable<PropertyReportWearAndTear> List();

        PropertyReportWearAndTear GetById(Guid id);
        Guid Insert(PropertyReportWearAndTear entity);
        int InsertOrReplace(PropertyReportWearAndTear entity, bool setAsUpdated = true);
        int Update(PropertyReportWearAndTear entity, bool setAsUpdated = true);
        int Delete(Guid id);
        int DeleteObject(object id);
        void DeleteAll();
    } 
}
