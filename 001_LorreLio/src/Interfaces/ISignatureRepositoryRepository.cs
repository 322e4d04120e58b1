/*
 * Storage contract for Signature records keyed by Guid. Insert returns the new Guid, and
 * setAsUpdated defaults to true on InsertOrReplace and Update.
 */
using LorreLio.Models;
using System;
using System.Collections.Generic;

namespace LorreLio.Interfaces
{
    public interface ISignatureRepositoryRepository
    {

       IEnumerable<Signature> List();
       Signature GetById(Guid id);
       Guid Insert(Signature entity);
       int InsertOrReplace(Signature entity, bool setAsUpdated = true);
       int Update(Signature entity, bool setAsUpdated = true);
       int Delete(Guid id);
       int DeleteObject(object id); 
       void DeleteAll();
    }
}
