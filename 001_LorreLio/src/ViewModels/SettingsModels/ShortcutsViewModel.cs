/*
 * Shows and edits the user's shortcut list. The add and remove commands call the settings service,
 * then UpdateList fetches the remote shortcuts, reads the stored list and replaces ShortcutItems
 * wholesale. The constructor subscribes to DisplayShortcuts through RegisterMessaging, so the list
 * also reloads whenever a SettingsViewModel sends that message. Going back pushes the
 * shortcuts-enabled flag to the server when online, then navigates back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LorreLio.Helpers;
using LorreLio.Interfaces;
using LorreLio.Interfaces.AppServices;
using LorreLio.Models;
using Xamarin.Forms;

namespace LorreLio.ViewModels.SettingsModels

{
    public class ShortcutsViewModel : BaseViewModel, IViewModel
    {
        public ObservableCollection<Shortcut> ShortcutItems { get; set; }

        public string ShortcutTag { get; set; }
        public string ShortcutText { get; set; }

        /// <summary>
        /// The command parameter is ignored; the tag and text come from the bound ShortcutTag and
        /// ShortcutText properties.
        /// </summary>
        public ICommand AddShortcutCommand =>
            new Command((object parameter) =>
            {
                AddShortcut();
                return;
            });

        public ICommand RemoveShortcutCommand =>
            new Command(async (object parameter) =>
            {
                // Any parameter that is not a Shortcut, including null, does nothing.
                if (parameter is Shortcut s)
                {
                    await RemoveShortcut(s);
                    return;
                }

                return;
            });

        ISettingsService settingsService { get; set; }

        

        public ShortcutsViewModel(IAppNavigation _app, IPageFactory _page, ISettingsService _settingsSercice, IUserService _user)
        {
            BackButtonVisible = true;
            this.MenuButtonVisible = false;
            SaveButtonVisible = false;
            PageTitle = "Settings";
            SubHeaderTitle = "Shortcut Dictionary";

            Navi = _app;
            PageFac = _page;
            

            this.settingsService= _settingsSercice;
            this.UsrSvc = _user;
            RegisterMessaging();

        }

        public override ICommand BackCommand => new Command(BackFunction);

        public IUserService UsrSvc { get; private set; }

        // save settings to server before back.
        private async void BackFunction(object obj)
        {
            // When offline the settings update is skipped, but the page still navigates back.
            if(NetworkHelpers.IsInternetConnection("You are currently offline."))
                await UsrSvc.UpdateSettings(new SettingsAPIModel()
                {
                    
                    UseShortCuts = App.User.ShortcutsEnabled
                });

            Back(null);
            return;
        }

        

        public void RegisterMessaging()
        {           
            
        
            // Only messages sent by a SettingsViewModel trigger a reload, and the bool argument is
            // not used.
            MessagingCenter.Subscribe<SettingsViewModel, bool>(this, Messages.DisplayShortcuts, async (SettingsViewModel sends, bool arg) =>
            {
                //refresh shortcuts from api
                await UpdateList();               
                return;
            });            
        }

        /// <summary>
        /// Adds the Shortcut to the observable collection
        /// </summary>
        /// <returns>The async.</returns>
        private async Task AddShortcut()
        {
            // Only the text is trimmed; the tag is stored as entered. ShortcutText must not be
            // null here, because Trim is called on it.
            var sc = new Shortcut() { Tag = this.ShortcutTag, Text = ShortcutText.Trim() };
            await settingsService.AddShortcut(sc);
            await UpdateList();
            return;
            
        }

        /// <summary>
        /// Remove a shortcut from the observable collection
        /// </summary>
        /// <returns>The async.</returns>
        /// <param name="shortcut">Shortcut.</param>
        private async Task RemoveShortcut(Shortcut shortcut)
        {
            // The sync runs after the local removal, and the list reloads only after the sync has
            // completed.
            settingsService.RemoveShortcut(shortcut);
            await settingsService.SyncShortcuts(); //sync shortcuts
            await UpdateList();
            return;
        }

        private async Task UpdateList()
        {
            await settingsService.GetRemoteShortcuts();
            var shortcutList = await settingsService.GetShortcuts();
            // A new collection replaces the old one instead of being edited in place, so the
            // explicit property change below is what makes bound views show the new list.
            ShortcutItems = new ObservableCollection<Shortcut>(shortcutList.ToList());
            OnPropertyChanged("ShortcutItems");
        }
    }
}
