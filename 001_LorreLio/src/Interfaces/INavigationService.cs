/*
 * Extends Xamarin.Forms navigation with two alert helpers: DisplayAlert has accept and cancel
 * buttons and yields a bool, while DisplayOkAlert has one button and yields no value.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LorreLio.Interfaces
{
    public interface INavigationService : INavigation
    {
        Task<bool> DisplayAlert(string title, string message, string accept = "ok", string cancel = "Cancel");
        Task DisplayOkAlert(string title, string message, string accept = "ok");
    }
}
