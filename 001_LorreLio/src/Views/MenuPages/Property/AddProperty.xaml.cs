/*
 * Page code-behind that binds to the view model from ViewModelLocator and forwards post code edits
 * as messages.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using LorreLio.Abstracts;
using Xamarin.Forms;

namespace LorreLio.Views.MenuPages.Property
{
    public partial class AddProperty : BaseContentPage
    {
        

        public AddProperty()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            BindingContext = ViewModelLocator.AddPropertyViewModel;
        }

        void TxtPostCode_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // The view model is the sender, so subscribers for its type and this message key get
            // the entry's current text.
            MessagingCenter.Send(ViewModelLocator.AddPropertyViewModel, Helpers.Messages.AddressTextChanged, txtPostCode.Text);
        }
        
    }
}
