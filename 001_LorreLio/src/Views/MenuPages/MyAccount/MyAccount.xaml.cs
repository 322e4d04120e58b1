/*
 * Sets the MyAccount view model as binding context before building the XAML, so bindings see it
 * during loading.
 */
using LorreLio.ViewModels;
using Xamarin.Forms;

namespace LorreLio.Views.MenuPages.MyAccount
{
	public partial class MyAccount : BaseContentPage
	{
		public MyAccount ()
		{
			this.BindingContext = ViewModelLocator.MyAccountViewModel;
			InitializeComponent ();
		}
	}
}
