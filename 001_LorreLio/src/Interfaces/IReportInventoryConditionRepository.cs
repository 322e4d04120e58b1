/*
 * Storage contract for PropertyReportItemCondition records keyed by Guid, with single and batch
 * inserts. DeleteObject takes an untyped key beside the Guid-based Delete, and an omitted
 * setAsUpdated is true.
 */
using LorreLio.Models;
using System;
using System.Collections.Generic;

namespace LorreLio.Interfaces
{
    public interface IReportInventoryConditionRepository
    {

        IEnumerable<PropertyReportItemCondition> List();

        PropertyReportItemCondition GetById(Guid id);
        Guid Insert(PropertyReportItemCondition entity);
        int InsertOrReplace(PropertyReportItemCondition entity, bool setAsUpdated = true);
        int Update(PropertyReportItemCondition entity, bool setAsUpdated = true);
        int Delete(Guid id);
        int DeleteObject(object id);
        void DeleteAll();
        void InsertAll(IEnumerable<PropertyReportItemCondition> entities);
    }
}
