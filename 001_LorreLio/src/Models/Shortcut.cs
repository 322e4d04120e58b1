using LorreLio.Database;
using SQLite;
using System;
using System.Collections.Generic;

namespace LorreLio.Models
{
    /// <summary>
    /// A text shortcut: typing Tag in a notes box expands to Text. Tag is the match key.
    /// </summary>
    public class Shortcut : BaseEntity, IEntity
    {
        [PrimaryKey, NotNull]
        public Guid? UUID { get; set; } = null;
        public string Tag { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// Reply of api/settings/GetShortcuts and SyncShortcuts.
    /// </summary>
    public class ShortcutsResult
    {
        public bool Success { get; set; }
        public string Errors { get; set; }
        public List<Shortcut> Shortcuts { get; set; }
    }
}
