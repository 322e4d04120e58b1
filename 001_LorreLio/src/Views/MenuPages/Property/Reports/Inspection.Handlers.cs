/*
 * Event handlers for the inspection page that pass user actions to the shared inspection view
 * model or broadcast them through the messaging center, plus delayed focus moves and a scroll
 * helper.
 */
using System;
using System.Threading.Tasks;
using LorreLio.Abstracts;
using Xamarin.Forms;

namespace LorreLio.Views.MenuPages.Property.Reports
{
    public partial class Inspection : BaseContentPage
    {
			async void ShowPopup(object sender, EventArgs e)
			{
				// Awaited so the refresh shows the saved inventory instead of running before the
				// save completes.
				await ViewModelLocator.InspectionViewModel.SaveInventoryAsync(true);
				ViewModelLocator.InspectionViewModel.RefreshScreen();
			}
			private async void GridTemplate_CheckInventory(object sender, EventArgs e)
			{ 
				var gestureGrid = sender as SwipeGestureGrid;
				// The inventory item is the grandparent's binding context, so each link is
				// null-checked first.
				if (gestureGrid != null && gestureGrid.Parent != null
				&& gestureGrid.Parent.Parent != null && gestureGrid.Parent.Parent.BindingContext != null)
				{
					var viewModel = ViewModelLocator.InspectionViewModel;
					if (viewModel != null && viewModel.CheckInventoryCommand.CanExecute(null))
					{
						viewModel.CheckInventoryCommand.Execute(gestureGrid.Parent.Parent.BindingContext);
					}
				}
			}

			async void Search_Completed(object sender, EventArgs e)
			{
				MessagingCenter.Send<Inspection>(this, "PopulateSearchItems");
				if (sender is Entry)
				{
					var query = Search.Text;
					listView.BeginRefresh();
					// Case is ignored, so a search matching the current selection sends no update.
					if (listView?.SelectedItem == null
						|| !listView.SelectedItem.ToString().ToLower().Equals(query.ToLower()))
						MessagingCenter.Send<Inspection, string>(this, "UpdateSearch", query);
					listView.EndRefresh();
				}
			}

			async void Handle_Unfocused(object sender, Xamarin.Forms.FocusEventArgs e)
			{
				// The delay is awaited, so the UI thread keeps running during the half second
				// before the notes entry gets focus.
				await Task.Delay(500);
				NotesEntry.Focus();
			}

			async void DatePickerExpiryDateEntry_Clicked(System.Object sender, System.EventArgs e)
			{
				await Task.Delay(500);
				NotesEntry.Focus();
			}

			private async void ScrollInspectionTo(int y)
			{
				// The false argument makes the scroll jump without animation.
				await InspectionScroll.ScrollToAsync(0, y, false);
			}
    }
}
