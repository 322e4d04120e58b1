/*
 * Drives a page for adding a room to a property and choosing which inventory items it contains. A
 * message naming the property starts setup, which creates the new room and loads a default item
 * list. Picker changes, item taps, a search box and custom item entry then change the shared
 * Inventory list; the view binds to the visible subset. Save turns the selected items into room
 * inventory records, stores the room and its links, leaves the page and announces the saved room.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorreLio.Interfaces;
using System.Windows.Input;
using LorreLio.Models;
using LorreLio.Interfaces.AppServices;
using LorreLio.Helpers;
using Xamarin.Forms;
using Acr.UserDialogs;
using LorreLio.Views.MenuPages.Property;

namespace LorreLio.ViewModels.Property
{
    public class AddRoomViewModel : BaseViewModel, IViewModel
    {
        #region Properties
        public List<PropertyInventory> Inventory
        { get; set; }
        /// <summary>
        /// Built again on each read from the items not hidden, so raising a change for
        /// "FilteredInventory" is what makes the view re-read the list after a filter or
        /// reselection.
        /// </summary>
        public List<PropertyInventory> FilteredInventory
        {
            get
            {
                if (Inventory != null)
                {
                    return Inventory.Where(i => !i.IsHidden).ToList();
                }
                return new List<PropertyInventory>();
            }
        }
        int roomTypeSelectedIndex = 1;
        /// <summary>
        /// The setter only stores the value and raises no change notification, so code that sets it
        /// must raise "RoomTypeSelectedIndex" itself, as AddRoomSetup does. Save uses it as the
        /// index into RoomTypes.
        /// </summary>
        public int RoomTypeSelectedIndex
        {
            get { return roomTypeSelectedIndex; }
            set
            {
                if (roomTypeSelectedIndex != value)
                {
                    roomTypeSelectedIndex = value;
                }
            }
        }
        public PropertyRooms ThisRoom
        { get; set; }
        public bool IsUnfurnished
        { get; set; }
        public string AddItemName
        { get; set; }
        public bool AddItemButtonVisible
        { get; set; }
        #endregion
        #region Commands  
        /// <summary>
        /// Each read returns a new Command bound to this instance, so a binding that reads it more
        /// than once gets separate but equivalent commands.
        /// </summary>
        public ICommand SaveCommand
        {
            get { return new Command(Save); }
        }
        public ICommand SelectInventoryCommand
        {
            // Parameters that are not a PropertyInventory are ignored.
            get { return new Command<object>(parameter =>
            {
                if (parameter is PropertyInventory item)
                {
                    SelectInventory(item);
                }
            }); }
        }
        public ICommand AddItemCommand
        {
            get { return new Command(AddItem); }
        }
        #endregion
        #region Services       
        IPropertyService Prop { get; set; }
        IRoomRepository RoomSvc { get; set; }
        IRoomInventoryRepository RoomInvSvc { get; set; }
        IPropertyInventoryRepository PropertyInventoryRepository { get; set; }
        #endregion
        #region Ctor
        public AddRoomViewModel(IAppNavigation _app, IPageFactory _page,
            IPropertyService _prop,
            IRoomRepository _roomSvc,
            IRoomInventoryRepository _invSvc,
            IPropertyInventoryRepository _propertyInventoryRepository)
        {
            Navi = _app;
            PageFac = _page;
            Prop = _prop;
            RoomSvc = _roomSvc;
            RoomInvSvc = _invSvc;
            PropertyInventoryRepository = _propertyInventoryRepository;
            BackButtonVisible = true;
            MenuButtonVisible = false;
            SaveButtonVisible = true;
            BackText = "CANCEL";
            SaveText = "DONE";
            SubHeaderTitle = "Add New Room";
            OnPropertyChanged("SubHeaderTitle");
            OnPropertyChanged("ShowSubView");
            RegisterMessaging();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Subscribes with this instance as subscriber. An AddRoom message from any of the three
        /// listed senders carries the property UUID and starts AddRoomSetup. Text from the page's
        /// search box filters the list. A room type change passes the picker's selected item text
        /// to SetDefaultItems.
        /// </summary>
        public void RegisterMessaging()
        {
            Xamarin.Forms.MessagingCenter.Subscribe<AddRoom, string>(this, Messages.NewAddItem, (sender, arg) =>
            {
                FilterItemsByString(arg);
            });
            Xamarin.Forms.MessagingCenter.Subscribe<RoomsViewModel, Guid?>(this, Messages.AddRoom, (sender, arg) =>
            {
                AddRoomSetup(arg);
            });
            Xamarin.Forms.MessagingCenter.Subscribe<CheckinViewModel, Guid?>(this, Messages.AddRoom, (sender, arg) =>
            {
                AddRoomSetup(arg);
            });
            Xamarin.Forms.MessagingCenter.Subscribe<InspectionViewModel, Guid?>(this, Messages.AddRoom, (sender, arg) =>
            {
                AddRoomSetup(arg);
            });
            Xamarin.Forms.MessagingCenter.Subscribe<AddRoom, object>(this, Messages.RoomTypeChanged, (sender, arg) =>
             {
                 var picker = arg as Picker;
                 var roomType = picker?.SelectedItem?.ToString();
                 SetDefaultItems(roomType);
             });
        }
        /// <summary>
        /// The UUID must match a property in App.YourProperties, because ThisProperty is used
        /// without a null check in the lines that follow.
        /// </summary>
        void AddRoomSetup(Guid? arg)
        {
            App.Dialogs.ShowLoading("Loading...");

            ThisProperty = App.YourProperties
                .Where(c => c.UUID == arg)
                .FirstOrDefault();

            IsUnfurnished = ThisProperty.Furnishings.Contains("Unfurnished");

            // A room added to a property with no rooms gets sort order 0; otherwise it gets 100.
            ThisRoom = new PropertyRooms()
            {
                UUID = Guid.NewGuid(),
                SortOrder = ThisProperty.Rooms.Count == 0 ? 0 : 100
            };
            ThisRoom.PropertyUUID = ThisProperty.UUID;
            PageTitle = $"Add Room";

            // This Bedroom list lasts only until SetDefaultItems("Basic Room") replaces Inventory
            // at the end of the method.
            var DefaultInventory = InventoryFilters.GetFilter("Bedroom");
            Inventory = new List<PropertyInventory>();
            foreach (var item in App.AllInventory.Where(o => DefaultInventory.Contains(o.Name)))
            {
                if (!Inventory.Any(i => i.Name == item.Name))
                {
                    Inventory.Add(item);
                }
            }

            if (Inventory != null)
            {
                Inventory = Inventory
                    .OrderByDescending(s => s.Selected)
                    .ThenBy(s => s.SortOrder)
                    .ToList();
                Inventory = Inventory
                    .Select(c =>
                    {
                        c.IsHidden = false;
                        return c;
                    }).ToList();

                AddItemName = string.Empty;
                OnPropertyChanged("Inventory");
                OnPropertyChanged("FilteredInventory");
            }


            // The address is split at its first comma. For "A,B\nC" the title is "A" and the
            // subheading is "BC" with newlines removed. On phones the subheading stays empty.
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
            OnPropertyChanged("ThisRoom");
            OnPropertyChanged("Inventory");
            OnPropertyChanged("PageTitle");
            OnPropertyChanged("SubHeading");
            OnPropertyChanged("ShowSubHeading");
            // Resetting to index 1 with SetDefaultItems("Basic Room") puts the picker and the item
            // list back to their starting state each time the page is set up.
            RoomTypeSelectedIndex = 1;
            OnPropertyChanged("RoomTypeSelectedIndex");
            SetDefaultItems("Basic Room");
            App.Dialogs.HideLoading();
        }
        /// <summary>
        /// Rebuilds Inventory from the shared App.AllInventory objects, so the Selected, image and
        /// IsHidden changes made here also show through App.AllInventory. The first filter lists
        /// every item for the type. The second, requested with true for a Basic Room or an
        /// unfurnished property, gives the subset that starts out selected. Duplicate names keep
        /// only the first item.
        /// </summary>
        void SetDefaultItems(string type)
        {
            Inventory = new List<PropertyInventory>();
            var allItems = InventoryFilters.GetFilter(type);
            var filter = InventoryFilters.GetFilter(type, type == "Basic Room" || IsUnfurnished);
            foreach (var inv in App.AllInventory.Where(o => allItems.Contains(o.Name)).ToList())
            {
                if (!Inventory.Any(i => i.Name == inv.Name))
                {
                    if (filter.Contains(inv.Name))
                    {
                        inv.Selected = true;
                        inv.SelectedImageSource = ImageSource.FromFile("selected.png");
                    }
                    else
                    {
                        inv.Selected = false;
                        inv.SelectedImageSource = ImageSource.FromFile("unselected.png");
                    }

                    inv.IsHidden = false;
                    Inventory.Add(inv);
                    OnPropertyChanged("SelectedImageSource");
                }
            }

            // Selected items come first and are ordered by SortOrder; unselected items follow in
            // the same order.
            Inventory = Inventory
                .OrderByDescending(s => s.Selected)
                .ThenBy(s => s.SortOrder)
                .ToList();
            OnPropertyChanged("Inventory");
            OnPropertyChanged("FilteredInventory");
        }
        /// <summary>
        /// Toggles the item in Inventory that has the same UUID, not the passed object, updates its
        /// image and re-sorts so the item moves between the selected and unselected groups.
        /// </summary>
        void SelectInventory(PropertyInventory item)
        {
            var selectedItem = Inventory.FirstOrDefault(f => f.UUID == item.UUID);
            selectedItem.Selected = !selectedItem.Selected;

            selectedItem.SelectedImageSource =
                selectedItem.Selected ? ImageSource.FromFile("selected.png") : ImageSource.FromFile("unselected.png");
            Inventory = Inventory.OrderByDescending(s => s.Selected)
                .ThenBy(s => s.SortOrder)
                .ToList();

            OnPropertyChanged("SelectedImageSource");
            OnPropertyChanged("Inventory");
            OnPropertyChanged("FilteredInventory");
        }
        /// <summary>
        /// The new item is stored straight away through the repository and queued in
        /// App.CustomInventoryAwaitingSync, which is created on first use. This happens before the
        /// room itself is saved.
        /// </summary>
        void AddItem()
        {
            var inv = new PropertyInventory()
            {
                PropertyRoomId = ThisRoom.UUID,
                Name = AddItemName,
                ItemIsPresent = true,
                UUID = Guid.NewGuid(),
                SelectedImageSource = ImageSource.FromFile("unselected.png"),
                Selected = false,
                Add = true,
                Group = "Inventory"
            };
            PropertyInventoryRepository.Insert(inv);
            Inventory.Add(inv);
            if (App.CustomInventoryAwaitingSync == null)
            {
                App.CustomInventoryAwaitingSync = new List<PropertyInventory>();
            }
            App.CustomInventoryAwaitingSync.Add(inv);
            if (App.AllInventory != null)
            {
                inv.SelectedImageSource = ImageSource.FromFile("unselected.png");
                inv.Selected = false;
                App.AllInventory.Add(inv);
            }

            // The item starts unselected, so this toggle selects it. Because it was added to
            // Inventory above, the UUID lookup in SelectInventory finds it.
            SelectInventory(inv);
            Inventory = Inventory.OrderByDescending(s => s.Selected)
                .ThenBy(s => s.SortOrder)
                .ToList();
            AddItemName = string.Empty;
            OnPropertyChanged("AddItemName");

            // Every name contains the empty string, so this shows all items again and hides the
            // add button whenever the list is not empty.
            FilterItemsByString(string.Empty);
        }
        /// <summary>
        /// Matching is case-insensitive and by substring. Items that don't match are hidden.
        /// Matching items that are not selected have their image reset to unselected, while
        /// selected matches keep their state. The add button shows only when no item matches, so a
        /// name typed into the search box can be added as a custom item.
        /// </summary>
        void FilterItemsByString(string filter)
        {
            bool addItemVisible = false;

            foreach (var item in Inventory)
            {
                if (item.Name.ToLower().Contains(filter.ToLower()))
                {
                    var exists = Inventory.FirstOrDefault(inv => inv.UUID == item.UUID);
                    if (exists == null || !exists.Selected)
                    {
                        item.Selected = false;
                        item.SelectedImageSource = ImageSource.FromFile("unselected.png");
                    }
                    addItemVisible = true;

                    item.IsHidden = false;
                }
                else
                {
                    item.IsHidden = true;
                }
            }

            if (addItemVisible)
            {
                AddItemButtonVisible = false;
            }
            else
            {
                AddItemButtonVisible = true;
            }
            OnPropertyChanged("AddItemButtonVisible");
            OnPropertyChanged("Inventory");
            OnPropertyChanged("FilteredInventory");
        }
        /// <summary>
        /// Only the items selected at save time become PropertyRoomInventory links. Each link gets
        /// a new UUID and a UTC timestamp, and the Value reads require both UUIDs to be set.
        /// </summary>
        async void Save()
        {
            ThisRoom.Inventory = new List<PropertyRoomInventory>();
            foreach (var item in Inventory.Where(c => c.Selected).ToList())
            {
                ThisRoom.Inventory.Add(new PropertyRoomInventory
                {
                    PropertyInventoryId = item.UUID.Value,
                    PropertyRoomId = ThisRoom.UUID.Value,
                    UUID = Guid.NewGuid(),
                    LastUpdated = DateTime.UtcNow
                });
            }

            ThisRoom.Update = true;
            ThisRoom.Type = RoomTypes[RoomTypeSelectedIndex];

            // The room is inserted before its inventory links are written.
            RoomSvc.Insert(ThisRoom);

            foreach (var item in ThisRoom.Inventory)
            {
                item.PropertyRoomId = ThisRoom.UUID.Value;
                RoomInvSvc.InsertOrReplace(item, true);
            }
            // The page is popped before RoomSaved is sent, so subscribers receive the saved room
            // after navigation has returned.
            await Navi.PopPageAsync();
            Xamarin.Forms.MessagingCenter.Send(this, Messages.RoomSaved, ThisRoom);
            App.Dialogs.Toast("Room saved");
        }
        #endregion
    }
}
