using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using LorreLio.Helpers;
using LorreLio.Interfaces;
using LorreLio.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorreLio.ViewModels
{
	/// <summary>
	/// Header values here are plain auto-properties, so a bound view sees a change only after
	/// OnPropertyChanged is raised for that name.
	/// </summary>
	public class BaseViewModel : INotifyPropertyChanged, ITapLockMixin
	{
		public int? SortOrder { get; set; }
		//There isn't a simple way to implement interfaces statically,
		//so you have to construct an object instance when copying this into your viewmodel
		TapLockMixinVars ITapLockMixin.TapLockMixinVars { get; set; }
		// The room types InventoryFilters.GetFilter names; "Basic Room" at 1, the index AddRoomSetup selects with its defaults.
		private List<string> roomTypes = new List<string> { "Summary Comments", "Basic Room", "Keys", "Utility", "Compliance", "Communal Entrance", "Porch", "Hallway & Stairs", "Kitchen",
			"Kitchen Utility Room", "Store Room", "Dining Room", "Reception Room", "Conservatory", "Bedroom", "Bathroom", "Study", "Outside Front", "Outside Back", "Garage" };
		/// <summary>
		/// [Ignore] keeps SQLite-net from mapping these members as table columns when a derived
		/// type is stored.
		/// </summary>
		[Ignore]
		public int ScreenHeight { get; set; }
		[Ignore]
		public int ScreenHeightThird { get; set; }

		#region PROPERTIES

		public event PropertyChangedEventHandler PropertyChanged;
		#endregion
		#region PROPERTIES DEPENDANCY INJECTION


		[Ignore]
		public Models.Property ThisProperty { get; set; }
		[Ignore]
		//The App Navigation being passed from AppLevel
		public IAppNavigation Navi { get; set; }

		[Ignore]
		public IPageFactory PageFac { get; set; }

		[Ignore]
		//Methodology for if internet is connected
		public bool IsConnected { get; set; }

		#endregion
		#region HEADER PROPERTIES

		[Ignore]
		//Boolean to determine when to display the back button
		public bool BackButtonVisible { get; set; }

		[Ignore]
		//Boolean to determine when to display the menu button
		public bool MenuButtonVisible { get; set; }

		[Ignore]
		public bool SaveButtonVisible { get; set; }

		/// <summary>
		/// This value is computed, so whoever changes SubHeaderTitle or SubHeaderSaveText must also
		/// raise a change for ShowSubView.
		/// </summary>
		[Ignore]
		public bool ShowSubView
		{
			get
			{
				return !string.IsNullOrEmpty(SubHeaderSaveText) || !string.IsNullOrEmpty(SubHeaderTitle);
			}
		}

		[Ignore]
		public bool SaveSubHeaderButtonVisible { get; set; } = true;
		[Ignore]
		public bool ArchiveSubHeaderButtonVisible { get; set; } 
		#endregion

		#region HEADER DISPLAY PROPERTIES

		[Ignore]
		//The Header Title to be displayed when visible (only bound to the header title when it is visible, null or empty string if otherwise)
		public string PageTitle { get; set; }

		[Ignore]
		//The Header Title to be displayed when Back button is visible (only bound to the header title when it is visible, null or empty string if otherwise)
		public string BackText { get; set; }

		[Ignore]
		//The Header Title to be displayed when Menu button is visible (only bound to the header title when it is visible, null or empty string if otherwise)
		public string MenuText { get; set; }

		[Ignore]
		//The Header Title to be displayed when Save button is visible (only bound to the header title when it is visible, null or empty string if otherwise)
		public string SaveText { get; set; }

		[Ignore]
		//The Header Title to be displayed when Save button is visible (only bound to the header title when it is visible, null or empty string if otherwise)
		public string SubHeading { get; set; }

		[Ignore]
		public bool ShowSubHeading
		{
			get
			{
				return !string.IsNullOrEmpty(SubHeading);
			}
		}

		[Ignore]
		public string SubHeaderTitle { get; set; }

		[Ignore]
		public string AgencyName { get; set; }

		[Ignore]
		public string SubHeaderSaveText { get; set; }

		#endregion
		#region HEADER COMMANDS

		[Ignore]
		//Command that is defined as the function to be called when the Menu is clicked
		public ICommand MenuCommand { get { return new Command(ShowMenu); } }
		//Function for Menu Icon/Button (called in MenuCommand)
		void ShowMenu(object obj)
		{
			System.Diagnostics.Debug.WriteLine("ShowMenu");
			// Subscribers must subscribe with BaseViewModel as the sender type, not the derived
			// view model type, or they never receive this.
			MessagingCenter.Send<BaseViewModel, string>(this, Messages.ShowMenu, "");
		}

		[Ignore]
		//Command that is defined as the function to be called when the Back is clicked
		public virtual ICommand BackCommand { get { return new Command(Back); } }

		[Ignore]
		//Command that is defined as the function to be called when the Save is clicked
		public virtual ICommand SaveCommand { get { return new Command(Save); } }


		[Ignore]
		//Command that is defined as the function to be called when the Header Title is clicked
		public virtual ICommand HeaderTitleTapCommand { get { return new Command(TitleTap); } }

		[Ignore]
		public ImageSource PropertyImage { get; set; }

		private void TitleTap(object obj)
		{


		}
		private void Save(object obj)
		{

		}
		//Function for Back arrow Icon/Button (called in BackCommand)
		async public void Back(object obj)
		{
			System.Diagnostics.Debug.WriteLine("Back");

			await Navi.PopPageAsync();

		}
		//Command that is defined as the function to be called when the modal Back is clicked
		[Ignore]
		public ICommand BackModalCommand { get { return new Command(BackModal); } }
		//Function for modal Back arrow Icon/Button (called in BackModalCommand)
		async private void BackModal(object obj)
		{
			await Navi.PopModal();

		}

		public void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged == null)
				return;

			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// CallerMemberName fills in the calling setter's name. Setting a field from 3 to 3 returns
		/// early with no event, while 3 to 4 raises one.
		/// </summary>
		protected void SetObservableProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
				return;

			field = value;
			OnPropertyChanged(propertyName);
		}

		protected bool IsInternetConnection()
		{
			return NetworkHelpers.IsInternetConnection("You are currently offline.");
		}
		#endregion


		public List<string> RoomTypes { get => roomTypes; }

		/// <summary>
		/// The property is set before the toast and the notification so that bindings read the new
		/// value. The toast appears only when the connection is lost.
		/// </summary>
		void OnNetworkStatusUpdated(App sender, bool arg)
		{
			this.IsConnected = arg;
			if (!this.IsConnected)
			{
				App.Dialogs.Toast("No Internet Connection!");
			}

			// IsConnected has no notifying setter, so the change is raised here by hand.
			OnPropertyChanged("IsConnected");
		}
	}
}
