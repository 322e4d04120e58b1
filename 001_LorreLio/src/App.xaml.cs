using System;
using System.Collections.Generic;
using LorreLio.AppServices;
using LorreLio.Interfaces;
using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using LorreLio.Service;
using LorreLio.Models;
using LorreLio.Helpers;
using Newtonsoft.Json;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace LorreLio
{
	public partial class App : Application
	{
		public static Uri ApiUrl { get; set; } = new Uri("https://service.example/");
		public static Uri ApiUrlStaging { get; set; } = new Uri("https://service-staging.example/");
		public static IContainer _container;
		private static AppServices.NavigationService NaviService;
		public static NavigationPage _startupPage;

		#region Variables with a global scope
		public static IUserDialogs Dialogs
		{
			get;
			set;
		}
		#endregion

		#region Helper classes
		public static IDBService DBService
		{
			// Resolved from the container on every access, so this must not be read before the
			// constructor builds the container.
			get { return _container.Resolve<IDBService>(); }
		}
		public static NotificationHandlerService Notifications
		{
			get;
			set;
		}
		public static User User { get; internal set; }
		/// <summary>
		/// The maximum numbers of property a user may onboard
		/// </summary>
		public static int? MaxProperties { get; set; }
		public static ConstantParameters ConstantParameters { get; internal set; }
		public static bool ViewingRestrictedAccessProperty { get; set; }
		public static List<User> CurrentDrivers { get; internal set; }
		/// <summary>
		/// This is used on the PropertyList, to keep track of the defined properties that a user has. Used to preload the List when return to the property list page
		/// </summary>
		public static List<Property> YourProperties { get; set; }
		/// <summary>
		/// This List contains the Id's for the properties that are currently being synced with the backend.
		/// </summary>
		public static List<Guid> PropertiesSyncingLocally { get; set; }
		/// <summary>
		/// This list contains all of the Computed custom Inventory for the current property.
		/// </summary>
		public static List<PropertyInventory> AllInventory { get; set; }
		/// <summary>
		/// This list contains all of the inventory that has a name starting with "Custom". 
		/// This list is also used to store newly added inventory before the property has been synced.
		/// </summary>
		public static List<PropertyInventory> CustomInventoryAwaitingSync { get; set; }
		public static IEnumerable<Shortcut> Shortcuts { get; set; }
		#endregion

		public static string DeviceId { get; set; }
		public static List<PropertySummaryViewModel> PropertySummaries { get; set; }
		public static bool PropertySummariesAreFromLocalDb { get; set; }
		public App(AppSetup appSetup)
		{
			InitializeComponent();

			_container = appSetup.CreateContainer();
			NaviService = _container.Resolve<INavigationService>() as AppServices.NavigationService;
			Dialogs = UserDialogs.Instance;
			Init();

			IPageFactory pageFactory = _container.Resolve<IPageFactory>();
			MasterDetailPage homePage = pageFactory.GetPage(Interfaces.Pages.Home) as MasterDetailPage;
			StartupPage = pageFactory.GetPage(Interfaces.Pages.Dashboard);
			// The StartupPage setter wraps the dashboard in a new NavigationPage and points the
			// navigation service at it, so this assignment must come after NaviService is
			// resolved.
			homePage.Detail = _startupPage;
			MainPage = homePage;

			#region Notification Configuration
			Notifications = new NotificationHandlerService(_container.Resolve<IAppNavigation>());
			// Each push notification message is handed to the handler created just above, so the
			// handler must exist before subscribing.
			MessagingCenter.Subscribe<PushNotification, PushNotification>(this, Messages.PushNotificationReceived, (sender, arg) =>
			{
				Notifications.AssesNotification(arg);
			});
			#endregion

			ViewModelLocator.HelpNavigation = new NavigationPage(ViewModelLocator.Help);
			ViewModelLocator.ProfileNavigation = new NavigationPage(ViewModelLocator.Profile);
			ViewModelLocator.DashboardNavigation = new NavigationPage(ViewModelLocator.Dashboard);
			// Read only for its side effect of creating the view model up front.
			_ = ViewModelLocator.MyAccountViewModel;

			Authenticate();
		}
		private static void Init()
		{
		}

        /// <summary>
        /// Declared async void, so the constructor does not wait for it and its exceptions cannot
        /// be caught by the caller.
        /// </summary>
        public static async void Authenticate()
		{
			var token = Settings.Token;
			var expires = Settings.Expires;

			// Has token or expired?
			if (string.IsNullOrWhiteSpace(token) || string.IsNullOrEmpty(expires) || DateTime.Parse(expires) < DateTime.UtcNow)
			{
				await _container.Resolve<IAppNavigation>().PushLoginModal();
			}
			else
			{
				// Logs in again with the stored credentials, if that fails, pushes to login page
                if ( ! await _container.Resolve<ILoginService>().LoginAsync(Settings.UserName, Settings.Password))
				{
					//Prompt user on connectivity
					await Dialogs.AlertAsync("We could not log you in at this time. Please check your connectivity and try again.");
					await _container.Resolve<IAppNavigation>().PushLoginModal();
				}
			}
		}
		public static Page StartupPage
		{
			get
			{
				return _startupPage;
			}
			set
			{
				// Every assignment replaces the stored navigation page, so the navigation service
				// is re-pointed at the new wrapper rather than the page passed in.
				_startupPage = new NavigationPage(value);
				// The getter returns the NavigationPage built on the line above, not the value
				// passed in.
				NaviService.Navi = StartupPage.Navigation;
				NaviService.myPage = StartupPage;
			}
		}
		/// <summary>
		/// This method is used to assign the App.Navi to the Navigation of the Page the user is going to.
		/// </summary>
		/// <param name="page">The Page to execute this action on</param>
		public static async void SetNavService(Page page)
		{
			// Pops the current stack to its root before switching, so the previous stack is left
			// at its root page.
			await NaviService.PopToRootAsync(true);
			NaviService.Navi = page.Navigation;
			NaviService.myPage = page;
		}

		protected override void OnStart()
		{
			// Handle when your app starts
			int LastRebuildIndex = Settings.AppSettings.GetValueOrDefault<int>("LastRebuildIndex", 0);
			// The counter is zero only before any rebuild has been recorded, so the local database
			// is deleted once, on the first start where no stored value exists; later starts keep
			// it.
			if (LastRebuildIndex == 0)
			{
				//	Rebuild the database
				DBService.DeleteDatabase();

				LastRebuildIndex++;
				// Storing the counter after deleting means a crash during deletion retries the
				// rebuild on the next start.
				Settings.AppSettings.AddOrUpdateValue("LastRebuildIndex", LastRebuildIndex);
			}
		}

		protected override void OnSleep()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume()
		{
			// Handle when your app resumes

		}

        private static LocationWithAddress _currentPosition { get; set; }
		/// <summary>
		/// The current position of the user
		/// </summary>
		public static LocationWithAddress CurrentPosition
		{
            get
            {
                // Never returns null: a default LocationWithAddress is created on first read, and
                // assigning null causes a new default on the next read.
                if( null == _currentPosition )
                {
                    _currentPosition = new LocationWithAddress();
                }
                return _currentPosition;
            }
            set
            {
                _currentPosition = value;
            }
        }
		public static bool DisableBack { get; set; }

        public static Guid? PriorityTosync { get; set; }
	}
}
