/*
 * Xamarin.Forms content view that binds to the locator's contacts view model, then loads its XAML
 * layout.
 */
using Xamarin.Forms;

namespace LorreLio.Views.MenuPages.Property.Contacts
{
    public partial class Contacts : ContentView
    {
        public Contacts()
        {
            BindingContext = ViewModelLocator.ContactsViewModel;
            InitializeComponent();
        }
    }
}
