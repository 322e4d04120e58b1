/*
 * Connects the dashboard page to the shared dashboard view model and turns row gestures into
 * view-model calls. While the page is showing, the home page's gestures are switched off, and each
 * time the page appears it sends a DashboardAppeared message. A left swipe on a row starts editing
 * that row's item, a right swipe clears edits, and a tap opens the item's property details.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.WindowsAzure.Storage.Blob;
using Acr.UserDialogs;
using System.Net.Http;
using System.Net.Http.Headers;
using LorreLio.Abstracts;
using LorreLio.Helpers;
using LorreLio.ViewModels;

namespace LorreLio.Views.MenuPages.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Dashboard : BaseContentPage
    {
        public Dashboard()
        {
            // The page uses the locator's shared view model instance rather than creating its own.
            BindingContext = ViewModelLocator.DashboardViewModel;
            InitializeComponent();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Home page gestures stay off only while this page is visible; OnDisappearing turns
            // them back on, so the two overrides must stay paired.
            ViewModelLocator.HomePage.IsGestureEnabled = false;
            // Sends the shared view model with the value true to DashboardAppeared subscribers on
            // every appearance, not just the first.
            MessagingCenter.Send(ViewModelLocator.DashboardViewModel, Helpers.Messages.DashboardAppeared, true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            ViewModelLocator.HomePage.IsGestureEnabled = true;
        }

        void GridTemplate_SwipeLeft(object sender, EventArgs e)
        {
            if (sender is SwipeGestureGrid)
            {
                SwipeGestureGrid swipeGestureGrid = (SwipeGestureGrid)sender;
                // The row's item comes from the grid's grandparent's binding context; if either
                // ancestor or that context is null, the swipe is ignored.
                if (swipeGestureGrid.Parent != null && swipeGestureGrid.Parent.Parent != null && swipeGestureGrid.Parent.Parent.BindingContext != null)
                {
                    DashboardViewModel viewModel = ViewModelLocator.DashboardViewModel;
                    // CanExecute is checked with null, while Execute receives the row item.
                    if (viewModel != null && viewModel.SwipeToEditCommand.CanExecute(null))
                    {
                        viewModel.SwipeToEditCommand.Execute(swipeGestureGrid.Parent.Parent.BindingContext);
                    }
                }
            }
        }

        void GridTemplate_SwipeRight(object sender, EventArgs e)
        {
            // Clears edits for any right swipe, whichever row was swiped.
            ViewModelLocator.DashboardViewModel.ClearEdits();
        }

        async void GridTemplate_Tapped(object sender, EventArgs e)
        {
            if (sender is SwipeGestureGrid)
            {
                SwipeGestureGrid swipeGestureGrid = (SwipeGestureGrid)sender;
                // Uses the same grandparent lookup as the left swipe, so a tap on a row passes
                // that row's item to the details command.
                if (swipeGestureGrid.Parent != null && swipeGestureGrid.Parent.Parent != null && swipeGestureGrid.Parent.Parent.BindingContext != null)
                {
                    DashboardViewModel viewModel = ViewModelLocator.DashboardViewModel;
                    if (viewModel != null && viewModel.GoToPropertyDetailsCommand.CanExecute(null))
                    {
                        viewModel.GoToPropertyDetailsCommand.Execute(swipeGestureGrid.Parent.Parent.BindingContext);
                    }
                }
            }

        }
    }
}
