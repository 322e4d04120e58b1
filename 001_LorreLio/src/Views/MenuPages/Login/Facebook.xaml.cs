/*
 * Defines a Xamarin.Forms page whose constructor sets no content, so it shows empty.
 */
using LorreLio.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio.Views.MenuPages.Login
{
    public class Facebook : ContentPage
    {
        public Facebook()
        {
        }
    }
}
