/*
 * Backs the My Account page. It sets the header buttons and title, exposes a command that opens a
 * web page, and refreshes FreeTrialExpiry whenever a MenuPageViewModel sends PropertySynced.
 */
using System;
using System.Windows.Input;
using LorreLio.Helpers;
using LorreLio.Interfaces;
using Xamarin.Forms;

namespace LorreLio.ViewModels.Help
{
	public class MyAccountViewModel : BaseViewModel,IViewModel
    {
        public ICommand LinkCommand
        {
            get
            {
                // Each read of the property builds a new Command instance.
                return new Command(LinkClick);
            }
        }

		public string FreeTrialExpiry { get; set; }

        private void LinkClick(object obj)
        {
            Device.OpenUri(new Uri("http://www.inspection-app.example"));
        }
		public MyAccountViewModel(IAppNavigation _app, IPageFactory _page, IRestService _rest)
        {
            this.Navi = _app;
            this.PageFac = _page;
            this.BackButtonVisible = false;
            this.MenuButtonVisible = true;
            this.SaveButtonVisible = false;
            this.PageTitle = "My Account";
            RegisterMessaging();
        }

        public void RegisterMessaging()
        {
            MessagingCenter.Subscribe<MenuPageViewModel, bool>(
               this,
               Messages.PropertySynced,
               (sender, arg) =>
               {
				   // The null-conditional chain leaves the text null when the user, the status or
				   // LastUpdated is missing; the value shown is the status's LastUpdated date as
				   // text.
				   this.FreeTrialExpiry = App.User?.Status?.LastUpdated?.ToString();
               });
        }
    }
}
