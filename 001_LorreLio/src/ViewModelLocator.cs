/*
 * Gives static, type-named access to view models and pages held in the app's Autofac container.
 * Each expression-bodied property calls Resolve on every read rather than caching, so what comes
 * back depends on the container's registration. For types registered SingleInstance, repeated
 * reads return the one shared object. The NavigationPage properties are the exception: they are
 * plain static slots that other code assigns, not container lookups. Nothing here works until
 * App._container has been set.
 */
using Autofac;
using LorreLio.ViewModels;
using LorreLio.ViewModels.Help;
using LorreLio.ViewModels.Property;
using LorreLio.ViewModels.Property.Contacts;
using LorreLio.ViewModels.Property.Reports;
using LorreLio.ViewModels.SettingsModels;
using LorreLio.Views;
using LorreLio.Views.MenuPages.Appointments;
using LorreLio.Views.MenuPages.Contacts;
using LorreLio.Views.MenuPages.Dashboard;
using LorreLio.Views.MenuPages.Help;
using LorreLio.Views.MenuPages.Login;
using LorreLio.Views.MenuPages.Property;
using LorreLio.Views.MenuPages.Property.Contacts;
using LorreLio.Views.MenuPages.Property.Reports;
using LorreLio.Views.MenuPages.Property.Reports.Types;
using LorreLio.Views.MenuPages.Settings;
using Xamarin.Forms;
using RoomsViewModel = LorreLio.ViewModels.RoomsViewModel;

namespace LorreLio
{
    /// <summary>
    /// Static, so the properties can be read from anywhere without an instance, and every lookup
    /// goes through the single Resolve method at the bottom.
    /// </summary>
    public static class ViewModelLocator
    {

        #region View Models

        //Menu Pages
        public static ProfileViewModel ProfileViewModel => Resolve<ProfileViewModel>();
        /// <summary>
        /// Reading a property resolves on demand. If the container has not yet made the object, the
        /// first read creates it along with anything its constructor needs.
        /// </summary>
        public static SignupViewModel SignupViewModel => Resolve<SignupViewModel>();
        public static LoginViewModel LoginViewModel => Resolve<LoginViewModel>();
        public static MenuPageViewModel MenuPageViewModel => Resolve<MenuPageViewModel>();
        public static DashboardViewModel DashboardViewModel => Resolve<DashboardViewModel>();
        public static HelpViewModel HelpViewModel => Resolve<HelpViewModel>();
        public static SettingsViewModel SettingsViewModel => Resolve<SettingsViewModel>();
        public static ShortcutsViewModel ShortcutsViewModel => Resolve<ShortcutsViewModel>();

        public static MyAccountViewModel MyAccountViewModel => Resolve<MyAccountViewModel>();
        public static SyncViewModel SyncViewModel => Resolve<SyncViewModel>();
        
        public static ViewPropertyViewModel ViewPropertyViewModel => Resolve<ViewPropertyViewModel>();

        public static AddPropertyViewModel AddPropertyViewModel => Resolve<AddPropertyViewModel>();
        
        public static ContactsViewModel ContactsViewModel => Resolve<ContactsViewModel>();
        
        public static ReportsViewModel ReportsViewModel => Resolve<ReportsViewModel>();
        
        public static AppointmentsViewModel AppointmentsViewModel => Resolve<AppointmentsViewModel>();
        
        /// <summary>
        /// Through the using alias at the top of the file, RoomsViewModel here means
        /// LorreLio.ViewModels.RoomsViewModel, and that is the type this property resolves.
        /// </summary>
        public static RoomsViewModel RoomsViewModel => Resolve<RoomsViewModel>();
        
        public static KeyInventoryViewModel KeyInventoryViewModel => Resolve<KeyInventoryViewModel>();
        
        public static UtilityInventoryViewModel UtilityInventoryViewModel => Resolve<UtilityInventoryViewModel>();
        
        public static RoomInventoryViewModel RoomInventoryViewModel => Resolve<RoomInventoryViewModel>();
        
        public static CreateReportViewModel CreateReportViewModel => Resolve<CreateReportViewModel>();

        /// <summary>
        /// Each report type (check-in, check-out, inspection and wear and tear) has its own view
        /// model type resolved independently, so state held in one does not appear in another.
        /// </summary>
        public static CheckinViewModel CheckinViewModel => Resolve<CheckinViewModel>();
        public static CheckOutViewModel CheckOutViewModel => Resolve<CheckOutViewModel>();
        public static InspectionViewModel InspectionViewModel => Resolve<InspectionViewModel>();
        public static WearAndTearViewModel WearAndTearViewModel => Resolve<WearAndTearViewModel>();


        public static WearAndTearImagesViewModel WearAndTearImagesViewModel => Resolve<WearAndTearImagesViewModel>();

        public static AddRoomViewModel AddRoomViewModel => Resolve<AddRoomViewModel>();
        public static EditRoomViewModel EditRoomViewModel => Resolve<EditRoomViewModel>();

        public static AddContactViewModel AddContactViewModel => Resolve<AddContactViewModel>();
        public static EditContactViewModel EditContactViewModel => Resolve<EditContactViewModel>();
        
        public static ReportPageViewModel ReportPageViewModel => Resolve<ReportPageViewModel>();
        
        public static EmailReportPageViewModel EmailReportPageViewModel => Resolve<EmailReportPageViewModel>();
        
        #endregion
        
        #region Views

        //Menu Pages
        public static HomePage HomePage => Resolve<HomePage>();
        public static Dashboard Dashboard => Resolve<Dashboard>();
        public static Help Help => Resolve<Help>();
        public static LorreLio.Views.MenuPages.Profile.Profile Profile => Resolve<LorreLio.Views.MenuPages.Profile.Profile>();
        public static Login Login => Resolve<Login>();
        public static Signup Signup => Resolve<Signup>();
        public static ViewProperty ViewProperty => Resolve<ViewProperty>();
        public static AddProperty AddProperty => Resolve<AddProperty>();
        /// <summary>
        /// Resolves the same type as AddProperty, so EditProperty and AddProperty return the same
        /// page instance while that page is a singleton. The two names differ only for callers.
        /// </summary>
        public static AddProperty EditProperty => Resolve<AddProperty>();

        public static SettingsPage SettingsPage => Resolve<SettingsPage>();
        public static ShortcutsPage ShortcutsPage => Resolve<ShortcutsPage>();


        public static AddRoom AddRoomPage => Resolve<AddRoom>();
        public static EditRoom EditRoom => Resolve<EditRoom>();
        public static AddContact AddContact => Resolve<AddContact>();
        public static EditContact EditContact => Resolve<EditContact>();
        public static Appointments Appointments => Resolve<Appointments>();
        /// <summary>
        /// These are auto-properties, not container lookups. Each stays null until some code
        /// assigns a NavigationPage to it, so reading one before then gives null.
        /// </summary>
        public static NavigationPage AppointmentsNavigation { get; set; }
        public static NavigationPage HomeNavigationPage { get; set; }
        public static NavigationPage DashboardNavigation { get; set; }
        public static NavigationPage HelpNavigation { get; set; }
        public static NavigationPage ProfileNavigation { get; set; }
        
        public static NavigationPage SettingsNavigation { get; set; }
        public static Reports Reports => Resolve<Reports>();
        public static EmailReportPage EmailReportPage => Resolve<EmailReportPage>();
        public static Rooms Rooms => Resolve<Rooms>();
        public static Contacts Contacts => Resolve<Contacts>();
        public static CreateReport CreateReport => Resolve<CreateReport>();

        public static Checkin Checkin => Resolve<Checkin>();
        public static Checkout Checkout => Resolve<Checkout>();
        public static Inspection Inspection => Resolve<Inspection>();
        public static LorreLio.Views.MenuPages.Property.Reports.Types.WearAndTear WearAndTear => Resolve<LorreLio.Views.MenuPages.Property.Reports.Types.WearAndTear>();
        /// <summary>
        /// WearAndTearImages and WearAndTear are separate page types resolved independently, and
        /// each has its own matching view model property above.
        /// </summary>
        public static WearAndTearImages WearAndTearImages => Resolve<WearAndTearImages>();

        public static ReportPage ReportPage => Resolve<ReportPage>();

        public static LorreLio.Views.MenuPages.Sync.Sync Sync => Resolve<LorreLio.Views.MenuPages.Sync.Sync>();
        public static LorreLio.Views.MenuPages.MyAccount.MyAccount MyAccount => Resolve<LorreLio.Views.MenuPages.MyAccount.MyAccount>();





        #endregion

        /// <summary>
        /// App._container must be assigned before the first call, or this throws
        /// NullReferenceException. Asking for a type the container has no registration for makes
        /// Autofac throw ComponentNotRegisteredException.
        /// </summary>
        public static T Resolve<T>()
        {
            return App._container.Resolve<T>();
        }
    }
}
