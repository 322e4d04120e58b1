using System.Threading.Tasks;
using Xamarin.Forms;

namespace LorreLio.Interfaces
{
    /// <summary>
    /// App-level navigation used by the view models: pages go on the current detail stack, the
    /// login page is shown modally.
    /// </summary>
    public interface IAppNavigation
    {
        Task PushPage(Page page);
        Task PopPageAsync();
        Task PopModal();
        Task PushLoginModal();
    }
}
