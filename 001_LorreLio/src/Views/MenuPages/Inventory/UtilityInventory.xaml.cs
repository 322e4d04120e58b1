/*
 * Builds the page's XAML, then binds it to the view model exposed by
 * ViewModelLocator.UtilityInventoryViewModel.
 */
using LorreLio.ViewModels;
using Autofac;
using Xamarin.Forms;

namespace LorreLio.Views.MenuPages.Inventory
{
	public partial class UtilityInventory : Xamarin.Forms.ContentPage
	{
		public UtilityInventory ()
		{
			InitializeComponent ();
			this.BindingContext = ViewModelLocator.UtilityInventoryViewModel;
		}
	}
}
