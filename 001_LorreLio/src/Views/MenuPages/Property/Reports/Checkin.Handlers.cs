/*
 * Forwards check-in page events to the shared CheckinViewModel or to MessagingCenter: closing
 * saves and refreshes, swiping a row runs the inventory check, search typing broadcasts the
 * filter, and two completion events refocus the notes entry.
 */
using System;
using Xamarin.Forms;
using LorreLio.Abstracts;
using LorreLio.Views.Controls;
using Xamarin.Forms.Xaml;
using LorreLio.Models;
using System.Threading.Tasks;
using LorreLio.ViewModels;


namespace LorreLio.Views.MenuPages.Property.Reports
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Checkin : BaseContentPage
	{
		private async void CloseInspection(object sender, EventArgs e)
		{
			// The refresh waits for the save to finish, so the screen shows the saved state.
			await ViewModelLocator.CheckinViewModel.SaveInventoryAsync(true);
			ViewModelLocator.CheckinViewModel.RefreshScreen();
		}

		private async void GridTemplate_CheckInventory(object sender, EventArgs e)
		{
			if (sender is SwipeGestureGrid)
			{
				SwipeGestureGrid grid = sender as SwipeGestureGrid;
				// The grid's grandparent holds the row's bound item, which becomes the command
				// argument; a null at any step of that chain skips the command.
				if (grid.Parent != null && grid.Parent.Parent != null && grid.Parent.Parent.BindingContext != null)
				{
					var ViewModel = ViewModelLocator.CheckinViewModel;
					if (ViewModel != null && ViewModel.CheckInventoryCommand.CanExecute(null))
						ViewModel.CheckInventoryCommand.Execute(grid.Parent.Parent.BindingContext);
				}
			}
		}


		private async void Search_KeyPressed(object sender, EventArgs e)
		{
			MessagingCenter.Send(this, "PopulateSearchItems");
			if (sender is Entry)
			{
				string Filter = this.Search.Text;
				listView.BeginRefresh();
				// UpdateSearch is not sent when the filter matches the selected item's text
				// ignoring case, e.g. "Kitchen" against a selected "kitchen".
				if (listView == null || listView.SelectedItem == null || !listView.SelectedItem.ToString().ToLower().Equals(Filter.ToLower()))
				{
					MessagingCenter.Send(this, "UpdateSearch", Filter);
				}
				listView.EndRefresh();
			}
		}

		public async void OnSignContactChanged(object sender, EventArgs e)
		{
			// Focus moves to the notes entry 500 ms after the event.
			await Task.Delay(500);
			NotesEntry.Focus();
		}

		public async void OnSupplierEntryCompleted(object sender, EventArgs e)
		{
			await Task.Delay(500);
			NotesEntry.Focus();
		}

		public async void ScrollInspectionTo(int y)
		{
			// y is used directly as the vertical scroll offset, without animation.
			await this.InspectionScroll.ScrollToAsync(0, y, false);
		}

	}
}
