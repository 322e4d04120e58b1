/*
 * A menu page that takes its view model from the locator and exposes its list view.
 */
using Xamarin.Forms;

namespace LorreLio.Views
{
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// Gives outside callers access to the page's list view.
        /// </summary>
        public ListView ListView { get { return listView; } }

        public MenuPage()
        {
            BindingContext = ViewModelLocator.MenuPageViewModel;
            InitializeComponent();
        }
    }
}
