/*
 * Keeps user shortcuts in a local repository and exchanges them with a server, with the static
 * App.Shortcuts list as the shared in-memory copy. GetShortcuts loads local rows into
 * App.Shortcuts and then posts them through SyncShortcuts. GetRemoteShortcuts pulls the server
 * list, merges it with App.Shortcuts and writes each entry back through AddShortcut, which upserts
 * by Tag. Network failures become a ShortcutsResult with an error message instead of an exception.
 */
using Acr.UserDialogs;
using LorreLio.Helpers;
using LorreLio.Interfaces;
using LorreLio.Interfaces.AppServices;
using LorreLio.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorreLio.Service
{
    public class SettingsService : ISettingsService
    {
        IShortcutRepository shortcutRepository { get; set; }
        IRestService Rest { get; set; }
        public ISettingsService SettingsSvc { get; private set; }


        public SettingsService(IShortcutRepository _shortcutRepository, IRestService _rest)
        {
            shortcutRepository = _shortcutRepository;
            Rest = _rest;
        }

        /// <summary>
        /// The returned value is always true, so a failed delete shows up only as an exception from
        /// DeleteAll.
        /// </summary>
        public async Task<bool> ClearLocalShortcuts()
        {
            return await Task.Run(() =>
            {
                shortcutRepository.DeleteAll();
                return true;
            });
        }


        /// <summary>
        /// Upserts by Tag. If a stored shortcut has the same Tag, only its Text is copied onto that
        /// stored object, so its other fields are kept. For example, stored {Tag "hi", Text "a"}
        /// plus new {Tag "hi", Text "b"} saves the stored row with Text "b".
        /// </summary>
        public async Task<int> AddShortcut(Shortcut shortcut)
        {
            return await Task.Run(() =>
            {
                var found = shortcutRepository.List().Where(s => s.Tag == shortcut.Tag).FirstOrDefault();
                if (found == null)
                    return shortcutRepository.InsertOrReplace(shortcut);

                found.Text = shortcut.Text;
                return shortcutRepository.InsertOrReplace(found);
            });
        }

        public bool RemoveShortcut(Shortcut shortcut)
        {
            shortcutRepository.DeleteObject(shortcut);
            return true;
        }

        public async Task<IEnumerable<Shortcut>> GetShortcuts()
        {
            return await Task.Run(async () =>
            {
                // This must be set before SyncShortcuts runs, because that method returns null
                // when App.Shortcuts is null.
                App.Shortcuts = shortcutRepository.List();

                // The sync result is discarded, so the local list is returned whether or not the
                // post succeeded.
                await SyncShortcuts();
                return App.Shortcuts;
            });
        }

        /// <summary>Gets the remote shortcuts.</summary>
        /// <returns>The remote shortcuts.</returns>
        public async Task<ShortcutsResult> GetRemoteShortcuts()
        {
            // When offline this returns null rather than a failed result, so callers must check
            // for null.
            if (NetworkHelpers.IsInternetConnection("You are currently offline.") == false)
                return null;

            try
            {
                var shortcutsResult = await Rest.GetClient<ShortcutsResult>("api/settings/GetShortcuts");

                // The server list is extended with the local shortcuts, so a local one the server
                // lacks stays in App.Shortcuts.
                if (App.Shortcuts != null && App.Shortcuts.Any())
                    shortcutsResult.Shortcuts.AddRange(App.Shortcuts);

                App.Shortcuts = shortcutsResult.Shortcuts;

                foreach (var item in shortcutsResult.Shortcuts)
                {
                    // Local entries come after the server entries in the merged list, so a Tag
                    // present in both ends up with the local Text.
                    await AddShortcut(new Shortcut
                    {
                        Tag = item.Tag,
                        Text = item.Text
                    });
                }

                // The merged list is exposed through App.Shortcuts, not through this result.
                return new ShortcutsResult { Success = true };
            }
            catch (TaskCanceledException)
            {
                return new ShortcutsResult { Errors = "There was a network error during shortcut sync. Please try again.", Success = false };
            }
            catch (Exception)
            {
                return new ShortcutsResult { Errors = "There was an unknown issue during shortcut sync. Please try again. If the problem persists, try reinstalling the app.", Success = false };
            }
        }

        /// <summary>Syncs the shortcuts.</summary>
        /// <returns>The shortcuts.</returns>
        public async Task<ShortcutsResult> SyncShortcuts()
        {
            if (App.Shortcuts == null)
                return null;

            if (NetworkHelpers.IsInternetConnection("You are currently offline.") == false)
                return null;

            try
            {
                // The whole in-memory list is sent as one JSON body, and the server's reply is
                // returned unchanged.
                var shortcutsJson = JsonConvert.SerializeObject(App.Shortcuts);

                return await Rest.PostClient<ShortcutsResult>("api/settings/SyncShortcuts", shortcutsJson);
            }
            catch (TaskCanceledException)
            {
                return new ShortcutsResult { Errors = "There was a network error during shortcut sync. Please try again.", Success = false };
            }
            catch (Exception)
            {
                return new ShortcutsResult { Errors = "There was an unknown issue during shortcut sync. Please try again. If the problem persists, try reinstalling the app.", Success = false };
            }
        }
    }
}
