/*
 * Minimal storage contract for Shortcut records: list, insert or replace, delete by untyped key,
 * delete all.
 */
using System.Collections.Generic;
using System.Net.Http;
using LorreLio.Models;

namespace LorreLio.Interfaces
{
    public interface IShortcutRepository
    {
        IEnumerable<Shortcut> List();
        int InsertOrReplace(Shortcut entity, bool setAsUpdated = true);
        int DeleteObject(object id);
        void DeleteAll();
    }
}
