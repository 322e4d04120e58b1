/*
 * Builds the page's XAML, then binds it to the view model exposed by
 * ViewModelLocator.KeyInventoryViewModel.
 */
using LorreLio.ViewModels;
using Autofac;
using Xamarin.Forms;

namespace LorreLio.Views.MenuPages.Inventory
{
	public partial class KeyInventory : Xamarin.Forms.ContentPage
	{
		public KeyInventory ()
		{
			InitializeComponent ();
			this.BindingContext = ViewModelLocator.KeyInventoryViewModel;
		}
	}
}
