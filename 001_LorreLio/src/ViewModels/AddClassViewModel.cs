/*
 * Stores the injected navigation and page factory on the inherited view model properties, where
 * the Back and modal Back commands use Navi.
 */
namespace LorreLio.ViewModels
{
    public class AddClassViewModel : BaseViewModel, Interfaces.IViewModel
    {
        public AddClassViewModel(LorreLio.Interfaces.IAppNavigation _navi, LorreLio.Interfaces.IPageFactory _page)
        {
            Navi = _navi;
            PageFac = _page;

            RegisterMessaging();
        }

        public void RegisterMessaging()
        {
           
        }
    }
}
