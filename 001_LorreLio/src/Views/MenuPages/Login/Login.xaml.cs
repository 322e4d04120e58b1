/*
 * Binds the login page to a shared view model before loading its XAML; on Android, a focus handler
 * animates its scroll view far downward.
 */
using System;
using Xamarin.Forms;

namespace LorreLio.Views.MenuPages.Login
{
	public partial class Login : ContentPage
    {
        public Login()
        {
            BindingContext = ViewModelLocator.LoginViewModel;
            InitializeComponent();
         }

        private async void E_Focused(object sender, FocusEventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                await scrollView.ScrollToAsync(0, 10000, true);
            }
        }
    }
}
