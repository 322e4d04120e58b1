/*
 * Code-behind for a contact-editing page that takes its view model from ViewModelLocator, then
 * builds its XAML-defined layout.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using LorreLio.Abstracts;
using PanCardView;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio.Views.MenuPages.Contacts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditContact : BaseContentPage
    {
        public EditContact()
        {
            // Assigned before InitializeComponent, so the XAML elements inherit this context as
            // they are created.
            BindingContext = ViewModelLocator.EditContactViewModel;
            InitializeComponent();
        }
    }
}
