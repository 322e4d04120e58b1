/*
 * Page that takes its view model from the locator before loading XAML.
 */
namespace LorreLio.Views.MenuPages.Contacts
{
    public partial class AddContact : BaseContentPage
    {
        public AddContact()
        {
        // Set before InitializeComponent so XAML bindings find this context when created.
        BindingContext = ViewModelLocator.AddContactViewModel;

            
			InitializeComponent();
        }
    }
}
