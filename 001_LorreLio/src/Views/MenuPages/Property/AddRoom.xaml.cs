/*
 * Room-adding page bound to a shared view model; it relays the new item name text and the room
 * type picker change through MessagingCenter, so subscribers get updates without calling the page.
 */
using System;
using Acr.UserDialogs;
using LorreLio.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio.Views.MenuPages.Property
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddRoom : BaseContentPage
    {
        public AddRoom()
        {
            BindingContext = ViewModelLocator.AddRoomViewModel;
            InitializeComponent();
            NewItemName.TextChanged += (sender, e) => MessagingCenter.Send(this, Messages.NewAddItem, e.NewTextValue);
        }

        void P_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Sends the sender control itself, not its selected index.
            MessagingCenter.Send(this, Messages.RoomTypeChanged, sender);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clears focus from both entries each time the page appears.
            RoomTitleEntry.Unfocus();
            NewItemName.Unfocus();
        }




    }
}
