/*
 * Per-property, per-user record of NeedsSync and AutoSync settings with its own UUID key; JSON
 * keeps both ids, the two settings and Add, but drops the key and the other three flags.
 */
using LorreLio.Database;
using Newtonsoft.Json;
using SQLite;
using System;

namespace LorreLio.Models
{
    public class PropertyAutoSync : IEntity
    {
        public bool NeedsSync { get; set; }
        public bool AutoSync { get; set; }
        public Guid PropertyUUID { get; set; }
        public Guid UserId { get; set; }
        [PrimaryKey, NotNull, JsonIgnore]
        public Guid? UUID { get; set; } = null;

        public bool Add { get; set; }

        [JsonIgnore]
        public bool Update { get; set; }

        [JsonIgnore]
        public bool Delete { get; set; }

        [JsonIgnore]
        public bool Archived { get; set; }
    }
}
