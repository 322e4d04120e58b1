/*
 * Declares a nullable Guid key plus add, update, delete and archived flags that stored records
 * expose.
 */
using LorreLio.Models;
using System;

namespace LorreLio.Database
{
    public interface IEntity
    {
        Guid? UUID { get; set; }

        bool Add { get; set; }

        bool Update { get; set; }

        bool Delete { get; set; }

        bool Archived { get; set; }
    }
}
