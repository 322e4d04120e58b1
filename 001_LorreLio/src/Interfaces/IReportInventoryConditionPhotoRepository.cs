/*
 * Storage contract for PropertyReportItemConditionPhotos records keyed by Guid, with InsertAll for
 * a batch. DeleteObject takes an untyped key beside the Guid-based Delete. Callers that omit
 * setAsUpdated pass true.
 */
using LorreLio.Models;
using System;
using System.Collections.Generic;

namespace LorreLio.Interfaces
{
    public interface IReportInventoryConditionPhotoRepository
    {

        IEnumerable<PropertyReportItemConditionPhotos> List();

        PropertyReportItemConditionPhotos GetById(Guid id);
        Guid Insert(PropertyReportItemConditionPhotos entity);
        int InsertOrReplace(PropertyReportItemConditionPhotos entity, bool setAsUpdated = true);
        int Update(PropertyReportItemConditionPhotos entity, bool setAsUpdated = true);
        int Delete(Guid id);
        int DeleteObject(object id);
        void DeleteAll();
        void InsertAll(IEnumerable<PropertyReportItemConditionPhotos> entities);
    }
}
