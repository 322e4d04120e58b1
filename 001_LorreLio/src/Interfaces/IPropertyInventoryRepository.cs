/*
 * Declares storage operations for PropertyInventory records keyed by Guid, covering single and
 * bulk inserts and deletes.
 */
using System;
using System.Collections.Generic;
using LorreLio.Models;

namespace LorreLio.Interfaces
{
  public interface IPropertyInventoryRepository
  {
    IEnumerable<PropertyInventory> List();

    PropertyInventory GetById(Guid id);

    Guid Insert(PropertyInventory entity);

    /// <summary>
    /// Callers that omit setAsUpdated get true, here and in Update.
    /// </summary>
    int InsertOrReplace(PropertyInventory entity, bool setAsUpdated = true);

    int Update(PropertyInventory entity, bool setAsUpdated = true);

    int Delete(Guid id);

    int DeleteObject(object id);

    void DeleteAll();

    void InsertAll(IEnumerable<PropertyInventory> entities);
  }
}
