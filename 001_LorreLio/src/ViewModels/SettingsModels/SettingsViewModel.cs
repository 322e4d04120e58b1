using System;
using System.Collections.Generic;
using System.Windows.Input;
using LorreLio.Helpers;
using LorreLio.Interfaces;
using Xamarin.Forms;

namespace LorreLio.ViewModels.SettingsModels
{
    public class SettingsViewModel : BaseViewModel, IViewModel
    {
        /// <summary>
        /// Observables to bind to UI 
        /// </summary>
        private bool useShortcuts;

        private ILoginService LogSvc { get; set; }

        /// <summary>
        /// Save to database
        /// </summary>
        /// <value>The user rep.</value>
        private IUserRepository UsrRep { get; set; }   

        public bool WifiAutomatically { get; set; }
        public bool UseShortCuts
        {
            get { return useShortcuts; }
            set
            {
                useShortcuts = value;
                ToggleShortcuts(useShortcuts);
            }
        }

        public ICommand EditShortcutsCommand => new Command(EditShortcuts);
        private async void EditShortcuts()
        {

            // Opening the dictionary turns shortcuts on if they are off, saving to the server when
            // online and always to the local database.
            if (!App.User.ShortcutsEnabled)
            {
                App.User.ShortcutsEnabled = true;
                if (NetworkHelpers.IsInternetConnection("You are currently offline."))
                    await LogSvc.UpdateUser(LorreLio.App.User);

                UsrRep.InsertOrReplace(LorreLio.App.User, true);
            }

            await Navi.PushPage(PageFac.GetPage(Interfaces.Pages.Shortcuts));
            // Sent after the push completes, so the shortcuts page is already subscribed and loads
            // its list.
            MessagingCenter.Send(this, Messages.DisplayShortcuts, true);
    
        }

        /// <summary>
        /// Forces App to set item in app with first click indication.
        /// </summary>
        /// <value><c>true</c> if first load; otherwise, <c>false</c>.</value>
        public bool FirstLoad { get; set; } = true;

        public SettingsViewModel(IAppNavigation _app, IPageFactory _page, ILoginService _log, IUserRepository _iuserRep)
        {
            this.LogSvc = _log;
            Navi = _app;
            PageFac = _page;
            

            UsrRep = _iuserRep;

            BackButtonVisible = false;
            this.MenuButtonVisible = true;
            SaveButtonVisible = false;
            PageTitle = "Settings";
            SubHeaderTitle = "Shortcut Dictionary";
            RegisterMessaging();
            // The field is set directly rather than through UseShortCuts, so loading the saved
            // value does not run ToggleShortcuts.
            useShortcuts = App.User.ShortcutsEnabled;
            // FirstLoad stays true only when shortcuts start enabled; then the first toggle event
            // is treated as the initial load and skipped.
            if (!useShortcuts)
                FirstLoad = false; //otherwise the shortcuts viewmodel will be pushed immediately upon opening the app.
            OnPropertyChanged("UseShortCuts");
        }



        public void RegisterMessaging()
        {           
            MessagingCenter.Subscribe<SettingsViewModel, bool>(this, Messages.ShortcutsToggled, async (sender, arg) =>
            {
               
                return;
            });            
        }


        /// <summary>
        /// Toggles the shortcuts. Updates the Toggle Property in database 
        /// and updates reachability via the observable collection.
        /// </summary>
        /// <param name="on">If set to <c>true</c> on.</param>
        private async void ToggleShortcuts(bool on)
        {
            // While FirstLoad is true the toggle change is not saved and does not navigate, so
            // setting the switch's starting value cannot push the shortcuts page.
            if(!FirstLoad)
            {
                App.Dialogs.ShowLoading();
                
                    App.User.ShortcutsEnabled = on;
                if (NetworkHelpers.IsInternetConnection("You are currently offline."))
                    await LogSvc.UpdateUser(LorreLio.App.User);

                    // Stored locally even when offline, so the local value can differ from the
                    // server until the next online update.
                    UsrRep.InsertOrReplace(LorreLio.App.User, true); // store value to local db
                    App.Dialogs.HideLoading();
                    if (on)
                    {
                        await Navi.PushPage(PageFac.GetPage(Interfaces.Pages.Shortcuts));
                        MessagingCenter.Send(this, Messages.DisplayShortcuts, true);
                    }
            
            }

            // Cleared after the first call whether or not it did anything, so only the first
            // toggle change is ignored.
            FirstLoad = false;
        }
    }
}
