/*
 * Builds the Sync page's view model. It keeps navigation, the page factory, a property service and
 * the property and contact repositories, shows the menu button and hides back and save, then calls
 * RegisterMessaging.
 */
using LorreLio.Helpers;
using LorreLio.Interfaces;
using LorreLio.Interfaces.AppServices;
using LorreLio.Models;
using LorreLio.Service;
using LorreLio.Services;
using Plugin.Messaging;
using Xamarin.Forms;

namespace LorreLio.ViewModels.Help
{
    public class SyncViewModel : BaseViewModel, IViewModel
    {
        private IPropertyService Prop { get; set; }
        private IPropertyRepository PropSrv { get; set; }
        private IContactRepository ContSrvc { get; set; }

        public SyncViewModel(IAppNavigation _app, IPageFactory _page, IRestService _rest,
            IPropertyService _prop,
            IPropertyRepository _propSrv,
            IContactRepository _contSrvc
        )
        {
            this.Navi = _app;
            this.PageFac = _page;
            this.Prop = _prop;
            this.PropSrv = _propSrv;
            this.ContSrvc = _contSrvc;
            this.BackButtonVisible = false;
            this.MenuButtonVisible = true;
            this.SaveButtonVisible = false;
            this.PageTitle = "Sync";
            // This runs inside the constructor, so any subscription added to RegisterMessaging
            // would be made once per view-model instance.
            RegisterMessaging();
        }

        public void RegisterMessaging()
        {
           
        }
    }
}
