/*
 * Links a room to an inventory item by Guid as a SQLite row with a last-updated time. It also
 * defines condition and cleanliness scales numbered from zero.
 */
using System;
using Newtonsoft.Json;
using SQLite;
using LorreLio.Database;

namespace LorreLio.Models
{
    public class PropertyRoomInventory : BaseEntity, IEntity
    {

        public enum ConditionValue
        {
            Bad = 0,
            Ok,
            Good
        }

        public enum CleanlinessValue
        {
            Missing = 0,
            Bad,
            Ok,
            Good
        }

        [PrimaryKey, NotNull]
        public Guid? UUID { get; set; }

        public Guid PropertyRoomId { get; set; }

        public Guid PropertyInventoryId { get; set; }

        public DateTime? LastUpdated { get; set; }

    }
}
