/*
 * Shows a property's rooms, filtered to the non-archived ones and sorted by SortOrder then Title,
 * and keeps that list current as messages arrive. OnSubNavTabClicked sets ThisProperty, which
 * every other handler and command reads. It must therefore run before Add, PhotoClick or a
 * room-saved message is handled. Add and Edit push the room pages and then send them the property
 * UUID or the chosen room. Those pages reply with RoomSaved, which merges the room back into
 * ThisProperty.Rooms. PhotoClick replaces the property photo, saves it through PropRepo and
 * broadcasts PropertyUpdated.
 */
using System;
using System.Collections.Generic;
using LorreLio.Models;
using LorreLio.Interfaces;
using System.Windows.Input;
using LorreLio.Helpers;
using Xamarin.Forms;
using System.Linq;
using LorreLio.ViewModels.Property;
using Acr.UserDialogs;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using LorreLio.Interfaces.AppServices;

namespace LorreLio.ViewModels
{
    public class RoomsViewModel : BaseViewModel, IViewModel
    {

        public ICommand SubHeaderSaveCommand
        {
            // Each read of the getter builds a new Command instance, so a binding gets a different
            // object every time it reads.
            get { return new Command(Add); }
        }

        public ICommand EditCommand
        {
            // A parameter that is null or not a PropertyRooms is ignored, so Edit never receives
            // null.
            get { return new Command((parameter) => { var data = parameter as PropertyRooms; if (data != null) { Edit(data); } }); }
        }

        public ICommand EditPhotoCommand
        {
            get { return new Command((parameter) => { PhotoClick("Property"); }); }
        }

        #region Variables (Lists)
        public List<PropertyRooms> Rooms { get; set; }
        #endregion

        #region Properties
        IPropertyService Prop { get; set; }
        public IPropertyRepository PropRepo { get; private set; }
        public IRoomRepository PropertyRoomRepository { get; set; }
        public IRoomInventoryRepository RoomInventoryRepository { get; set; }
        #endregion


        #region Constructor
        public RoomsViewModel(IAppNavigation _app,
                                           IPageFactory _page,
                                           IPropertyService _prop, IRoomRepository _propertyRoomRepository, IPropertyRepository _propSvc, IRoomInventoryRepository _roomInventoryRepository)
        {
            this.Navi = _app;
            this.PageFac = _page;
            this.Prop = _prop;
            this.PropRepo = _propSvc;

            this.PropertyRoomRepository = _propertyRoomRepository;
            this.RoomInventoryRepository = _roomInventoryRepository;

            this.SaveSubHeaderButtonVisible = true;
            this.SubHeaderTitle = "Rooms & Spaces";
            this.SubHeaderSaveText = "ADD";

            RegisterMessaging();
        }
        #endregion


        public void RegisterMessaging()
        {

            // Both RoomSaved subscriptions use the same message key but differ by sender type, so
            // a save from AddRoomViewModel and a save from EditRoomViewModel reach different
            // handlers.
            MessagingCenter.Subscribe<ViewPropertyViewModel, Models.Property>(this, LorreLio.Helpers.Messages.SubNavTabClicked, OnSubNavTabClicked);

            MessagingCenter.Subscribe<AddRoomViewModel, Models.PropertyRooms>(this, LorreLio.Helpers.Messages.RoomSaved, (sender, arg) =>
            {
                App.Dialogs.ShowLoading();
                // The room is added only if the list doesn't already contain it, so a repeated
                // message doesn't create a duplicate entry.
                if (!ThisProperty.Rooms.Contains(arg)) { ThisProperty.Rooms.Add(arg); }
                // Publishing an empty list first clears the bound view before the filtered list
                // replaces it.
                Rooms = new List<PropertyRooms>(); OnPropertyChanged("Rooms");
                if (ThisProperty?.Rooms != null)
                {
                    Rooms = ThisProperty.Rooms.Where(r => r.Archived == false).OrderBy(r => r.SortOrder).ThenBy(r => r.Title).ToList();
                }
                OnPropertyChanged("Rooms");
                App.Dialogs.HideLoading();
            });
            // Rather than swapping in the received object, this handler copies fields onto the
            // existing room with the same UUID. Fields that aren't copied, such as SortOrder, keep
            // their old values.
            MessagingCenter.Subscribe<EditRoomViewModel, Models.PropertyRooms>(this, LorreLio.Helpers.Messages.RoomSaved, async (sender, arg) =>
            {
                App.Dialogs.ShowLoading();

                Rooms = new List<PropertyRooms>(); OnPropertyChanged("Rooms");
                // The bound view holds the empty list for half a second before the refreshed list
                // is set.
                await Task.Delay(500);
                foreach (PropertyRooms r in ThisProperty.Rooms)
                {
                    if (r.UUID == arg.UUID)
                    {
                        r.Inventory = arg.Inventory;
                        r.PropertyUUID = arg.PropertyUUID;
                        r.Title = arg.Title;
                        r.Type = arg.Type;
                        r.Archived = arg.Archived;
                        // LastUpdated is stamped locally in UTC instead of being taken from the
                        // received room.
                        r.LastUpdated = DateTime.UtcNow;


                    }
                }

                Rooms = ThisProperty.Rooms.Where(r => r.Archived == false).OrderBy(r => r.SortOrder).ThenBy(r => r.Title).ToList();
                OnPropertyChanged("Rooms");
                App.Dialogs.HideLoading();
            });
       
        }

        private async void Add(object obj)
        {

            await this.Navi.PushPage(PageFac.GetPage(Interfaces.Pages.AddRoom));
            // The message is sent only after the page push has completed.
            MessagingCenter.Send(this, Messages.AddRoom, ThisProperty.UUID);
        }

        private async void Edit(PropertyRooms obj)
        {
            await this.Navi.PushPage(PageFac.GetPage(Interfaces.Pages.EditRoom));
            MessagingCenter.Send(this, Messages.EditRoom, obj);
        }

        private async void PhotoClick(object obj)
        {
            var pic = await ImageHelper.GetPhoto(false, true, false);
            if (pic != null)
            {
                // The file path is assigned first, but both branches below then overwrite
                // PropertyImage with the image source whenever one exists.
                PropertyImage = pic.FilePath; ThisProperty.PhotoBinary = pic.bytes; ThisProperty.Image = pic.ImgSource;

                if (obj.ToString() == "Property") { PropertyImage = pic?.ImgSource ?? PropertyImage; OnPropertyChanged("PropertyImage"); }
                else { PropertyImage = pic?.ImgSource ?? PropertyImage; OnPropertyChanged("PropertyImage"); }


                // A return of 0 from Update is reported as a busy database. The alert is not
                // awaited, and nothing is cached or broadcast.
                if (this.PropRepo.Update(ThisProperty, true) == 0)
                {
                    App.Dialogs.AlertAsync("The database is currently in use please wait before saving", "Error", null, null);

                }
                else
                {
                    // Keeps the matching entry in the app-wide App.YourProperties list showing the
                    // same photo bytes as the saved property.
                    if (App.YourProperties?.FirstOrDefault(p => p.UUID == ThisProperty.UUID) != null)
                    {
                        App.YourProperties.FirstOrDefault(p => p.UUID == ThisProperty.UUID).PhotoBinary = pic.bytes;
                    }
                    MessagingCenter.Send(this, Messages.PropertyUpdated, ThisProperty);


                }
            }


        }
        #region Methods
        void OnSubNavTabClicked(ViewPropertyViewModel sender, Models.Property arg)
        {
            App.Dialogs.ShowLoading();

            ThisProperty = arg;
            // ReportsViewModel is given the same property object, so both view models work on the
            // same instance.
            ViewModelLocator.ReportsViewModel.ThisProperty = arg;
            PropertyImage = ThisProperty.Image;


            Rooms = new List<PropertyRooms>(); OnPropertyChanged("Rooms");
            if (ThisProperty?.Rooms != null)
            {
                Rooms = ThisProperty?.Rooms?.Where(r => r.Archived == false).OrderBy(r => r.SortOrder).ThenBy(r => r.Title).ToList();
            }
            // The address is split at its first comma. For example, "A, B\nC" gives PageTitle "A"
            // and SubHeading " BC" after newlines are removed. On phones SubHeading is empty, and
            // with no comma the whole address becomes the title.
            if (ThisProperty.Address.Contains(","))
            {
                PageTitle = ThisProperty.Address.Substring(0, ThisProperty.Address.IndexOf(","));

                SubHeading = Device.Idiom == TargetIdiom.Phone ? "" : ThisProperty.Address.Substring(ThisProperty.Address.IndexOf(",") + 1).Replace("\n", "");
            }
            else
            {
                PageTitle = ThisProperty.Address;
                SubHeading = "";
            }

            OnPropertyChanged("PageTitle");
            OnPropertyChanged("PropertyImage");
            OnPropertyChanged("SubHeading");
            OnPropertyChanged("ShowSubHeading");
            OnPropertyChanged("Rooms");
            OnPropertyChanged("ScreenHeightThird");

            App.Dialogs.HideLoading();
        }
        #endregion
    }

    /// <summary>
    /// IsExceeded is a flag; a null MaxProperties means no maximum was supplied.
    /// </summary>
    public class SubscriptionResponse
    {
        public bool IsExceeded { get; set; }
        public int? MaxProperties { get; set; }
    }
}
