/*
 * Page that binds to the shared EditRoomViewModel and publishes every edit of the new-item entry
 * through MessagingCenter.
 */
using LorreLio.Abstracts;
using LorreLio.Helpers;
using LorreLio.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio.Views.MenuPages.Property
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditRoom : BaseContentPage
    {
        public EditRoom()
        {
            BindingContext = ViewModelLocator.EditRoomViewModel;
            InitializeComponent();

            NewItemName.TextChanged += (sender, e) =>
            {
                // Sends on every keystroke with the page as sender; subscribers receive the full
                // current text, not just the change.
                MessagingCenter.Send(this, Messages.NewAddItem, e.NewTextValue);
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            //Keyboard remains on if it has an entry
            this.RoomTitleEntry.Unfocus();
            this.NewItemName.Unfocus();
        }
    }
}
