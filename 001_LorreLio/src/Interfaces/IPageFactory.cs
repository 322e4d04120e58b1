/*
 * Declares a lookup that turns a Pages value into a Xamarin.Forms page.
 */
using Xamarin.Forms;

namespace LorreLio.Interfaces
{
    public interface IPageFactory
    {
        Page GetPage(Pages page);
    }
}
