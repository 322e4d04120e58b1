/*
 * Binds the page to the locator's shared settings view model and broadcasts each shortcuts switch
 * change through MessagingCenter.
 */
using LorreLio.Helpers;
using LorreLio.ViewModels.SettingsModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio.Views.MenuPages.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BaseContentPage
    {
        public SettingsPage()
        {
            BindingContext = ViewModelLocator.SettingsViewModel;

            InitializeComponent();
        }

		private void UseShortCuts_Toggled(object sender, ToggledEventArgs e)
        {
			// Subscribers registered for SettingsViewModel senders receive the switch's new on/off
			// state.
			MessagingCenter.Send(ViewModelLocator.SettingsViewModel, Messages.ShortcutsToggled, e.Value);
		}
	}
}
