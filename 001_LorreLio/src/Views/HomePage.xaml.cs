/*
 * Hosts a master-detail shell whose detail pane changes when an item is picked from the menu list.
 * The constructor hooks the menu list's selection event and subscribes to the ShowMenu message
 * from view models, which opens the menu pane. OnItemSelected matches the item's TargetType to a
 * page, mostly reusing a navigation page held by ViewModelLocator and otherwise building a new
 * one. It then hands the new detail to App.SetNavService, clears the list selection and closes the
 * menu.
 */
using LorreLio.Helpers;
using LorreLio.Views.MenuPages.Appointments;
using LorreLio.Views.MenuPages.Help;
using LorreLio.Views.MenuPages.MyAccount;
using LorreLio.Views.MenuPages.Profile;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LorreLio.Views
{
	public partial class HomePage : MasterDetailPage
	{
		public HomePage()
		{
			InitializeComponent();
			menuPage.ListView.ItemSelected += OnItemSelected;

			MessagingCenter.Subscribe<ViewModels.BaseViewModel, string>(this, Messages.ShowMenu, (sender, arg) =>
			{
				IsPresented = true;
			});

		}

		private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			MenuItem item = e.SelectedItem as MenuItem;
			if (item != null)
			{
				if (item.TargetType == typeof(MenuPages.Dashboard.Dashboard))
				{
					// Detail is only replaced when the dashboard is not already the current page,
					// so an open dashboard keeps its stack.
					if ((Detail as NavigationPage).CurrentPage.GetType() != typeof(MenuPages.Dashboard.Dashboard))
					{
						Detail = ViewModelLocator.DashboardNavigation ?? new NavigationPage(ViewModelLocator.Dashboard);
						App.SetNavService(Detail);
					}
					// Clearing the selection lets a second tap on the same item raise ItemSelected
					// again.
					menuPage.ListView.SelectedItem = null;
				}
				else if (item.TargetType == typeof(Profile))
				{
					Detail = ViewModelLocator.ProfileNavigation ?? new NavigationPage(ViewModelLocator.Profile);
					menuPage.ListView.SelectedItem = null;
					App.SetNavService(Detail);
					// Tells subscribers that the profile page was reached from the menu.
					MessagingCenter.Send(this, Messages.MenuItemChangedProfilePage, true);
				}
				else if (item.TargetType == typeof(MyAccount))
				{
					Detail = new NavigationPage(ViewModelLocator.MyAccount);
					menuPage.ListView.SelectedItem = null;
					App.SetNavService(Detail);
				}
				else if (item.TargetType == typeof(Help))
				{
					Detail = ViewModelLocator.HelpNavigation ?? new NavigationPage(ViewModelLocator.Help);
					menuPage.ListView.SelectedItem = null;
					App.SetNavService(Detail);
				}
				else if (item.TargetType == typeof(LorreLio.Views.MenuPages.Settings.SettingsPage))
				{
					Detail = ViewModelLocator.SettingsNavigation ?? new NavigationPage(ViewModelLocator.SettingsPage);
					menuPage.ListView.SelectedItem = null;
					App.SetNavService(Detail);
				}
				else if (item.TargetType == typeof(Appointments))
				{
					Detail = ViewModelLocator.AppointmentsNavigation ?? new NavigationPage(ViewModelLocator.Appointments);
					menuPage.ListView.SelectedItem = null;
					App.SetNavService(Detail);
				}
				else
				{
					// Any other target is built by reflection, with Args passed to the matching
					// constructor when present.
					Detail = item.Args != null ? new NavigationPage((Page)Activator.CreateInstance(item.TargetType, item.Args)) : new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
					menuPage.ListView.SelectedItem = null;
					App.SetNavService(Detail);
				}
				// Closes the menu pane after any choice.
				IsPresented = false;
			}
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();
		}
	}
}
