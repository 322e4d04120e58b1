/*
 * Sets up the profile page with its view model from ViewModelLocator, and hides the photo behind a
 * running spinner while the photo loads.
 */
using System.Net.Http;
using Acr.UserDialogs;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio.Views.MenuPages.Profile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Profile : BaseContentPage
	{
		public Profile()
		{
			InitializeComponent();
			BindingContext = ViewModelLocator.ProfileViewModel;

			imgPhoto.PropertyChanged += (sender, args) =>
			{
				if (args.PropertyName == Image.IsLoadingProperty.PropertyName)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						// IsLoading is read again inside the queued action, so the toggle matches
						// the state when it runs, not when the event fired.
						if (!imgPhoto.IsLoading)
						{
							imgPhoto.IsVisible = true;
							loading.IsRunning = false;
						}
						else
						{
							imgPhoto.IsVisible = false;
							loading.IsRunning = true;
						}

					});

				}
			};
		}
	}
}
