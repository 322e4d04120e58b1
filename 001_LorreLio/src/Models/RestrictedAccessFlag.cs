/*
 * Stores a SQLite row keyed by Guid that refers to a property by int id and by Guid, with archive,
 * add, update and delete flags.
 */
using LorreLio.Database;
using LorreLio.ViewModels;
using SQLite;
using System;

namespace LorreLio.Models
{
    public class RestrictedAccessFlag : BaseViewModel, IEntity
    {
        [PrimaryKey, NotNull]
        public Guid? UUID { get; set; }

        public int PropertyId { get; set; }

        public Guid? PropUUID { get; set; }

        public bool Archived { get; set; }

        public bool Add { get; set; }

        public bool Update { get; set; }

        public bool Delete { get; set; }
    }
}
