/*
 * Stores an image file path for an inventory item as a SQLite row keyed by Guid. The row is linked
 * by a nullable int inventory id and carries add, update, delete and archive flags.
 */
using LorreLio.Database;
using LorreLio.ViewModels;
using SQLite;
using System;

namespace LorreLio.Models
{
    public class PropertyInventoryImage : BaseViewModel, IEntity
    {
        [PrimaryKey, NotNull]
        public Guid? UUID { get; set; }

        public int? PropertyInventoryId { get; set; }

        public string ImageFilePath { get; set; }

        public bool Add { get; set; }
        public bool Update { get; set; }
        public bool Delete { get; set; }
        public bool Archived { get; set; }
    }
}
