using LorreLio.DataModels;
using LorreLio.DataModels.ExtendedModels;
using LorreLio.Resx;
using LorreLio.Services.Location;
using LorreLio.Services.Navigation;
using LorreLio.Services.Storage;
using LorreLio.Services.Validation;
using LorreLio.ViewModels;
using LorreLio.ViewModels.MenuPages.Property;
using LorreLio.ViewModels.MenuPages.Property.Inventory;
using LorreLio.ViewModels.PopupPages;
using LorreLio.Views.ContentPage.Property;
using Autofac;
using Xamarin.Forms;

namespace LorreLio.Views.MenuPages.Inventory
{
	public partial class RoomInventory : Xamarin.Forms.ContentPage
	{
		/// <summary>
		/// Page with one centred label whose text comes from the MainText property of the room
		/// inventory view model.
		/// </summary>
		public RoomInventory ()
		{
			InitializeComponent ();
			// Set after InitializeComponent, so the label's MainText binding resolves once the
			// context arrives.
			this.BindingContext = ViewModelLocator.RoomInventoryViewModel;
		}
	}
}
