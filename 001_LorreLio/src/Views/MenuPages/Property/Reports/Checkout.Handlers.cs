/*
 * Event handlers for the checkout inspection page that go through the shared checkout view model:
 * closing saves the inventory and then refreshes the screen, a swiped grid item passes its data to
 * the check-inventory command, two handlers focus the notes entry after a pause, and a helper
 * scrolls the inspection view.
 */
using LorreLio.Interfaces;
using LorreLio.Models;
using LorreLio.ViewModels;
using LorreLio.Views.Controls;
using LorreLio.Abstracts;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;
using Grid = Xamarin.Forms.Grid;
using Image = Xamarin.Forms.Image;

namespace LorreLio.Views.MenuPages.Property.Reports
{
    public partial class Checkout : BaseContentPage
    {
        private async void CloseInspection(object sender, EventArgs e)
        {
            // Awaited so the refresh below runs only after the save has finished.
            await ViewModelLocator.CheckOutViewModel.SaveInventoryAsync(true);

            ViewModelLocator.CheckOutViewModel.RefreshScreen();
        }

        async private void GridTemplate_CheckInventory(object sender, EventArgs e)
        {
            if (sender is SwipeGestureGrid item)
            {
                // The item's data comes from the grid's grandparent, not the grid itself; if
                // either parent is missing, nothing runs.
                if (item.Parent?.Parent?.BindingContext != null)
                {
                    var vm = ViewModelLocator.CheckOutViewModel;
                    if (vm != null && vm.CheckInventoryCommand.CanExecute(null))
                    {
                        vm.CheckInventoryCommand.Execute(item.Parent.Parent.BindingContext);
                    }
                }
            }
        }

        async private void FocusOnNotesEntryMenu(object sender, EventArgs e)
        {
            // Waits 500 ms before focusing the notes entry.
            await Task.Delay(500);
            NotesEntry.Focus();
        }

        async private void FocusOnNotesEntry(object sender, EventArgs e)
        {
            await Task.Delay(500);
            NotesEntry.Focus();
        }

        async private void ScrollInspectionTo(int y)
        {
            // Scrolls vertically to y with no animation; horizontal position stays at zero.
            await InspectionScroll.ScrollToAsync(0, y, false);
        }
    }
}
