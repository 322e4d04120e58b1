/*
 * Storage contract for User records keyed by Guid; InsertOrReplace and Update default setAsUpdated
 * to true.
 */
using LorreLio.Models;
using System;
using System.Collections.Generic;

namespace LorreLio.Interfaces
{
    public interface IUserRepository
    {

        IEnumerable<User> List();
        User GetById(Guid id);
        Guid Insert(User entity);
        int InsertOrReplace(User entity, bool setAsUpdated = true);
        int Update(User entity, bool setAsUpdated = true);
        int Delete(Guid id);
        int DeleteObject(object id);
        void DeleteAll();
    }
}
