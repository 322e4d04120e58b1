namespace LorreLio.Views.MenuPages.Contacts
{
    [Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\MenuPages\\Property\\Contacts\\AddContact.xaml")]
    public partial class AddContact : BaseContentPage
    {
        public AddContact()
        {
        // Set before InitializeComponent so the XAML bindings resolve against this view model from
        // creation.
        BindingContext = ViewModelLocator.AddContactViewModel;

            
			InitializeComponent();
        }
    }
}
