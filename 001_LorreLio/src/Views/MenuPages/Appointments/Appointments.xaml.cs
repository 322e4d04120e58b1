/*
 * Code-behind for the appointments page: it binds to the shared appointments view model, turns a
 * tapped row into a report request through that view model's command, and broadcasts a message
 * each time the page appears.
 */
using System;
using Xamarin.Forms;
using LorreLio.Abstracts;
using LorreLio.Models;
using LorreLio.Helpers;
using LorreLio.ViewModels;

namespace LorreLio.Views.MenuPages.Appointments
{
    public partial class Appointments : BaseContentPage
    {

        public Appointments()
        {
            BindingContext = ViewModelLocator.AppointmentsViewModel;
            InitializeComponent();
        }

        private async void GridTemplate_Tapped(object sender, EventArgs e)
        {
            if (sender is SwipeGestureGrid grid)
            {
                // The tapped grid's grandparent holds the row's data item, which becomes the
                // command parameter.
                if (grid.Parent?.Parent?.BindingContext != null)
                {
                    var viewModel = ViewModelLocator.AppointmentsViewModel;

                    // Checking CanExecute first makes a tap do nothing while the command is
                    // disabled.
                    if (viewModel != null && viewModel.StartReportCommand.CanExecute(null))
                    {
                        viewModel.StartReportCommand.Execute(grid.Parent.Parent.BindingContext);
                    }
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Sent on every appearance, with the shared view model as the sender type subscribers
            // match on.
            MessagingCenter.Send<AppointmentsViewModel, bool>(ViewModelLocator.AppointmentsViewModel, Messages.AppointmentsAppeared, true);
        }
    }
}
