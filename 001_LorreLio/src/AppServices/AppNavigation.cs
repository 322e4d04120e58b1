using System.Linq;
using System.Threading.Tasks;
using LorreLio.Helpers;
using LorreLio.Interfaces;
using Xamarin.Forms;

namespace LorreLio.AppServices
{
    /// <summary>
    /// Goes through the shared navigation service, so pushes land on whichever stack App last
    /// pointed it at.
    /// </summary>
    public class AppNavigation : IAppNavigation
    {
        readonly INavigationService navigationService;
        readonly IPageFactory pageFactory;

        public AppNavigation(INavigationService _navigationService, IPageFactory _pageFactory)
        {
            navigationService = _navigationService;
            pageFactory = _pageFactory;
        }

        public Task PushPage(Page page) => navigationService.PushAsync(page);

        public Task PopPageAsync() => navigationService.PopAsync();

        public Task PopModal() => navigationService.PopModalAsync();

        /// <summary>
        /// The login page is a single instance, so it is pushed only when it is not already the
        /// top modal. LoginViewModel clears the entered credentials on LoginLoaded.
        /// </summary>
        public async Task PushLoginModal()
        {
            var login = pageFactory.GetPage(Pages.Login);
            if (navigationService.ModalStack.LastOrDefault() == login)
                return;

            await navigationService.PushModalAsync(login);
            MessagingCenter.Send<AppNavigation, bool>(this, Messages.LoginLoaded, true);
        }
    }
}
