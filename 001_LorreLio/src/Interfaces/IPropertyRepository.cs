/*
 * Storage contract for Property records keyed by Guid. Insert returns a Guid and the other writes
 * return an int. InsertOrReplace and Update default setAsUpdated to true.
 */
using LorreLio.Models;
using System;
using System.Collections.Generic;

namespace LorreLio.Interfaces
{
    public interface IPropertyRepository
    {

        IEnumerable<Property> ListAll();
        IEnumerable<Property> List();
        Property GetById(Guid id);
        Guid Insert(Property entity);
        int InsertOrReplace(Property entity, bool setAsUpdated = true);
        int Update(Property entity, bool setAsUpdated = true);
        int Delete(Guid id);
        int DeleteObject(object id);
        void DeleteAll();


    }
}
