/*
 * Builds the Autofac container the app resolves its objects from. Navigation, services and
 * repositories are registered against their interfaces, while the notification handler, view
 * models and pages are registered under their own concrete types. Every registration is
 * SingleInstance, so within one container each type is created at most once, on first resolve.
 * That same object is then handed out on every later resolve, including as a constructor argument
 * to other registered types. Callers get the container from CreateContainer, which runs the
 * registration step and then builds.
 */
using Autofac;
using LorreLio.AppServices;
using LorreLio.Database.Repositories;
using LorreLio.Interfaces;
using LorreLio.Interfaces.AppServices;
using LorreLio.Service;
using LorreLio.ViewModels;
using LorreLio.ViewModels.Help;
using LorreLio.ViewModels.Property;
using LorreLio.ViewModels.Property.Contacts;
using LorreLio.ViewModels.Property.Reports;
using LorreLio.ViewModels.SettingsModels;
using LorreLio.Views;
using LorreLio.Views.MenuPages.Contacts;
using LorreLio.Views.MenuPages.Dashboard;
using LorreLio.Views.MenuPages.Help;
using LorreLio.Views.MenuPages.MyAccount;
using LorreLio.Views.MenuPages.Profile;
using LorreLio.Views.MenuPages.Property;
using LorreLio.Views.MenuPages.Property.Contacts;
using LorreLio.Views.MenuPages.Property.Reports;
using LorreLio.Views.MenuPages.Property.Reports.Types;
using LorreLio.Views.MenuPages.Settings;
using RoomsViewModel = LorreLio.ViewModels.RoomsViewModel;

namespace LorreLio
{
    /// <summary>
    /// Holds no state, and each call to CreateContainer starts from a fresh builder, so the
    /// container it returns shares no instances with any earlier one.
    /// </summary>
    public class AppSetup
    {
        /// <summary>
        /// Returns a newly built container, and two calls give two containers whose singletons are
        /// distinct. For example, a DashboardViewModel resolved from the first is a different
        /// object from one resolved from the second.
        /// </summary>
        public IContainer CreateContainer()
        {
            var cb = new ContainerBuilder();
            RegisterDepenencies(cb);
            // Build runs after RegisterDepenencies has added everything, because the container
            // holds only what was registered before this call.
            return cb.Build();
        }
        /// <summary>
        /// Protected and virtual so a subclass can change the registrations. In Autofac the last
        /// registration of a service becomes its default, so an override that calls the base method
        /// and then registers another type As&lt;IRestService&gt;() would have that type resolved
        /// for IRestService.
        /// </summary>
        protected virtual void RegisterDepenencies(ContainerBuilder cb)
        {
            // A type registered with As<interface>() is exposed only under that interface.
            // Resolving INavigationService works, but resolving NavigationService by its concrete
            // type does not, because no AsSelf is given.
            cb.RegisterType<NavigationService>().As<INavigationService>().SingleInstance();
            cb.RegisterType<PageFactory>().As<IPageFactory>().SingleInstance();
            cb.RegisterType<AppNavigation>().As<IAppNavigation>().SingleInstance();

            // Services follow the same pattern. Because they are singletons, any state one of them
            // keeps is shared by every view model or page that receives it through its
            // constructor.
            cb.RegisterType<RestService>().As<IRestService>().SingleInstance();
            cb.RegisterType<UserService>().As<IUserService>().SingleInstance();
            cb.RegisterType<LoginService>().As<ILoginService>().SingleInstance();
            cb.RegisterType<MapService>().As<IMapService>().SingleInstance();
            cb.RegisterType<GoogleService>().As<IGoogleService>().SingleInstance();
            cb.RegisterType<PropertyService>().As<IPropertyService>().SingleInstance();
            cb.RegisterType<SyncService>().As<ISyncService>().SingleInstance();
            cb.RegisterType<SettingsService>().As<ISettingsService>().SingleInstance();
            cb.RegisterType<AppointmentService>().As<IAppointmentService>().SingleInstance();


            // Repositories are registered the same way, and each interface maps to exactly one
            // concrete type here, so no choice arises when a service or view model asks for one.
            cb.RegisterType<PropertyRepository>().As<IPropertyRepository>().SingleInstance();
            cb.RegisterType<ContactRepository>().As<IContactRepository>().SingleInstance();
            cb.RegisterType<RoomRepository>().As<IRoomRepository>().SingleInstance();
            cb.RegisterType<RoomInventoryRepository>().As<IRoomInventoryRepository>().SingleInstance();
            cb.RegisterType<PropertyInventoryRepository>().As<IPropertyInventoryRepository>().SingleInstance();
            cb.RegisterType<ReportRepository>().As<IReportRepository>().SingleInstance();
            cb.RegisterType<ReportItemConditionRepository>().As<IReportInventoryConditionRepository>().SingleInstance();
            cb.RegisterType<ReportItemConditionPhotoRepository>().As<IReportInventoryConditionPhotoRepository>().SingleInstance();
            cb.RegisterType<ReportWearAndTearRepository>().As<IReportWearAndTearRepository>().SingleInstance();
            cb.RegisterType<UserRepository>().As<IUserRepository>().SingleInstance();
            cb.RegisterType<SignatureRepository>().As<ISignatureRepositoryRepository>().SingleInstance();
            cb.RegisterType<ShortcutRepository>().As<IShortcutRepository>().SingleInstance();
            cb.RegisterType<PropertyAutoSyncRepository>().As<IPropertyAutoSyncRepository>().SingleInstance();
            cb.RegisterType<AppointmentRepository>().As<IAppointmentRepository>().SingleInstance();
            cb.RegisterType<RestrictedAccessFlagsRepository>().As<IRestrictedAccessFlagsRepository>().SingleInstance();

            // Registered without As, so it is resolved by its own type rather than through an
            // interface.
            cb.RegisterType<NotificationHandlerService>().SingleInstance();

            //Menu Pages
            cb.RegisterType<MenuPageViewModel>().SingleInstance();

            // View models are singletons too. Navigating away from a page and back gets the same
            // view model object, so its properties keep the values left from the previous visit
            // unless code resets them.
            cb.RegisterType<DashboardViewModel>().SingleInstance();
            cb.RegisterType<HelpViewModel>().SingleInstance();
            cb.RegisterType<SettingsViewModel>().SingleInstance();
            cb.RegisterType<ShortcutsViewModel>().SingleInstance();
            cb.RegisterType<ProfileViewModel>().SingleInstance();
            cb.RegisterType<SignupViewModel>().SingleInstance();

            cb.RegisterType<LoginViewModel>().SingleInstance();
            cb.RegisterType<MyAccountViewModel>().SingleInstance();
            cb.RegisterType<SyncViewModel>().SingleInstance();

            cb.RegisterType<ViewPropertyViewModel>().SingleInstance();
            cb.RegisterType<RoomsViewModel>().SingleInstance();
            cb.RegisterType<KeyInventoryViewModel>().SingleInstance();
            cb.RegisterType<UtilityInventoryViewModel>().SingleInstance();
            cb.RegisterType<RoomInventoryViewModel>().SingleInstance();
            cb.RegisterType<CheckinViewModel>().SingleInstance();
            cb.RegisterType<CheckOutViewModel>().SingleInstance();
            cb.RegisterType<InspectionViewModel>().SingleInstance();
            cb.RegisterType<WearAndTearViewModel>().SingleInstance();
            cb.RegisterType<CreateReportViewModel>().SingleInstance();
            cb.RegisterType<ContactsViewModel>().SingleInstance();
            cb.RegisterType<AddPropertyViewModel>().SingleInstance();
            cb.RegisterType<AddRoomViewModel>().SingleInstance();
            cb.RegisterType<EditRoomViewModel>().SingleInstance();
            cb.RegisterType<AddContactViewModel>().SingleInstance();
            cb.RegisterType<EditContactViewModel>().SingleInstance();
            cb.RegisterType<ReportsViewModel>().SingleInstance();
            cb.RegisterType<ReportPageViewModel>().SingleInstance();
            cb.RegisterType<EmailReportPageViewModel>().SingleInstance();


            cb.RegisterType<WearAndTearImagesViewModel>().SingleInstance();

            cb.RegisterType<AppointmentsViewModel>().SingleInstance();


            //Pages
            cb.RegisterType<HomePage>().SingleInstance();
            // Pages are singletons as well, so each page is built once and reused; resolving
            // Dashboard twice yields the same object both times.
            cb.RegisterType<Dashboard>().SingleInstance();
            cb.RegisterType<Help>().SingleInstance();
            cb.RegisterType<Profile>().SingleInstance();
            cb.RegisterType<Views.MenuPages.Login.Login>().SingleInstance();
            cb.RegisterType<Views.MenuPages.Login.Signup>().SingleInstance();

            cb.RegisterType<ViewProperty>().SingleInstance();
            cb.RegisterType<AddProperty>().SingleInstance();
            cb.RegisterType<AddRoom>().SingleInstance();
            cb.RegisterType<EditRoom>().SingleInstance();
            cb.RegisterType<AddContact>().SingleInstance();
            cb.RegisterType<EditContact>().SingleInstance();

            cb.RegisterType<SettingsPage>().SingleInstance();
            cb.RegisterType<ShortcutsPage>().SingleInstance();

            cb.RegisterType<LorreLio.Views.MenuPages.Appointments.Appointments>().SingleInstance();

            cb.RegisterType<Checkin>().SingleInstance();
            cb.RegisterType<Checkout>().SingleInstance();
            cb.RegisterType<Inspection>().SingleInstance();
            cb.RegisterType<LorreLio.Views.MenuPages.Property.Reports.Types.WearAndTear>().SingleInstance();
            cb.RegisterType<MyAccount>().SingleInstance();
            cb.RegisterType<WearAndTearImages>().SingleInstance();
            cb.RegisterType<Reports>().SingleInstance();
            cb.RegisterType<Rooms>().SingleInstance();
            cb.RegisterType<Contacts>().SingleInstance();
            cb.RegisterType<CreateReport>().SingleInstance();
            cb.RegisterType<ReportPage>().SingleInstance();
            cb.RegisterType<EmailReportPage>().SingleInstance();

        }
    }
}
