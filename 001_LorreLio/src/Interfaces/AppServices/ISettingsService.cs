/*
 * Declares shortcut handling: clearing, listing, adding and removing shortcuts, plus syncing and
 * remote fetches that return a ShortcutsResult. RemoveShortcut is the only synchronous call.
 */
using LorreLio.Models;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using LorreLio.Helpers;

namespace LorreLio.Interfaces.AppServices
{
    public interface ISettingsService
    {
        Task<bool> ClearLocalShortcuts();
        Task<IEnumerable<Shortcut>> GetShortcuts();

        Task<int> AddShortcut(Shortcut shortcut);

        bool RemoveShortcut(Shortcut shortcut);

        Task<ShortcutsResult> SyncShortcuts();

        Task<ShortcutsResult> GetRemoteShortcuts();
    }
}
