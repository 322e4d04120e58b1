using LorreLio.DataModels;
using LorreLio.DataModels.ExtendedModels;
using LorreLio.Resx;
using LorreLio.Services.Navigation;
using LorreLio.Services.Storage;
using LorreLio.Services.Validation;
using LorreLio.ViewModels;
using LorreLio.ViewModels.MenuPages.MyAccount;
using LorreLio.ViewModels.PopupPages;
using LorreLio.Views.MenuPages.MyAccount.Agent;
using LorreLio.Views.MenuPages.MyAccount.Properties;
using Xamarin.Forms;

namespace LorreLio.Views.MenuPages.MyAccount
{
	public partial class MyAccount : BaseContentPage
	{
		/// <summary>
		/// Trial status page; tapping the website label runs the view model's LinkCommand.
		/// </summary>
		public MyAccount ()
		{
			// Set before InitializeComponent, so the LinkCommand binding resolves as the XAML
			// loads.
			this.BindingContext = ViewModelLocator.MyAccountViewModel;
			InitializeComponent ();
		}
	}
}
