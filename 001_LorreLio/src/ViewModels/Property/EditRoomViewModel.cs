/*
 * Backs the room editing page. It loads a room sent by another view model, builds the list of
 * inventory items offered for that room, and lets the user tick items, search them and add new
 * ones. It then writes the room and its item links back. The room and its list are loaded in the
 * handler for the EditRoom message, which sets ThisRoom and Inventory; the commands all work on
 * those two. Inventory holds the room's working list, while filtered holds what the search shows:
 * either that same list or the room's group from App.AllInventory. Ticking flips Selected and
 * Archived on the item itself, and Save turns those flags into a fresh set of
 * PropertyRoomInventory links that replace the stored ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Plugin.Geolocator;
using LorreLio.Helpers;
using LorreLio.Interfaces;
using System.Windows.Input;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using LorreLio.Interfaces.AppServices;
using LorreLio.Views.MenuPages.Property;
using LorreLio.Models;

namespace LorreLio.ViewModels.Property
{
    public class EditRoomViewModel : BaseViewModel, IViewModel
    {
        public List<PropertyInventory> Inventory { get; set; }
        /// <summary>
        /// Gives the view the current search result minus hidden items. A new list is built on each
        /// read, and before the first filter run it is empty rather than null.
        /// </summary>
        public List<PropertyInventory> FilteredInventory { 
            get 
            {
                if (filtered != null)
                {
                    return filtered.Where(i => !i.IsHidden).ToList();
                }
                else
                {
                    return new List<PropertyInventory>();
                }
            } 
        }

        /// <summary>
        /// Holds either the same list object as Inventory (empty search) or the room's group taken
        /// from App.AllInventory (non-empty search). Its items' IsHidden flags are what
        /// FilteredInventory reads.
        /// </summary>
        public List<PropertyInventory> filtered {  get; private set; }
        public string AddItemName { get; set; }
        public bool AddItemButtonVisible { get; set; }
        public PropertyRooms ThisRoom {  get; set; }
        public string RoomName { get; set; }

        /// <summary>
        /// Starts at 1 until a room is loaded. The setter raises change notification only when the
        /// value actually changes.
        /// </summary>
        int roomTypeSelectedIndex = 1;
        public int RoomTypeSelectedIndex
        {
            get { return roomTypeSelectedIndex; }
            set
            {
                if (roomTypeSelectedIndex != value)
                {
                    roomTypeSelectedIndex = value;
                    OnPropertyChanged("RoomTypeSelectedIndex");
                }
            }
        }

        /// <summary>
        /// Expression-bodied, so each read of the property hands out a new Command instance.
        /// </summary>
        public override ICommand SaveCommand => new Command(Save);

        public ICommand SubHeaderArchiveCommand => new Command(Archive);

        private async void Archive(object obj)
        {
            // Nothing changes unless the user confirms.
            var confirmation = await App.Dialogs.ConfirmAsync("Are you sure you want to archive this room?", null, null, null);
            if (confirmation)
            {
                ThisRoom.Archived = true;
                ThisRoom.Update = true;
                ThisRoom.LastUpdated = DateTime.UtcNow;

                // Every current link of the room is archived and saved on its own before the room
                // itself is saved. The room list is then told through RoomSaved and the page
                // closes.
                foreach (var i in ThisRoom.Inventory)
                {
                    i.Archived = true;
                    RoomInvSvc.Update(i, true);
                }

                RoomSvc.Update(ThisRoom, true);
                MessagingCenter.Send(this, Messages.RoomSaved, ThisRoom);
                await Navi.PopPageAsync();
            }
        }

        public ICommand AddItemCommand => new Command(AddItem);

        private void AddItem()
        {
            // The new item is tied to this room by PropertyRoomId and gets a fresh UUID. It takes
            // its Group from the room type so the group search in FilterItemsByString can find it.
            PropertyInventory newItem = new PropertyInventory()
            {
                PropertyRoomId = ThisRoom.UUID,
                Name = AddItemName,
                ItemIsPresent = true,
                UUID = Guid.NewGuid(),
                SelectedImageSource = ImageSource.FromFile("unselected.png"),
                Selected = false,
                Add = true,
                Update = true,
                Group = InventoryFilters.GetGroupFromRoom(ThisRoom.Type)
            };
            PropertyInventoryRepository.Insert(newItem);
            Inventory.Add(newItem);

            // Created on first use. The item is queued here as well as stored in the repository.
            if (App.CustomInventoryAwaitingSync == null)
            {
                 App.CustomInventoryAwaitingSync = new List<PropertyInventory>();
            }

            App.CustomInventoryAwaitingSync.Add(newItem);

            // Added to the shared list only when that list exists, so later searches and room
            // loads can see the item.
            if (App.AllInventory != null)
            {
                newItem.SelectedImageSource = ImageSource.FromFile("unselected.png");
                newItem.Selected = false;
                App.AllInventory.Add(newItem);
            }

            // The item is already in Inventory with Selected false, so this toggle ticks it and
            // clears Archived. An added item therefore starts out chosen.
            SelectInventory(newItem);
            Inventory = Inventory.OrderByDescending(s => s.Selected).ThenBy(s => s.SortOrder).ToList();
            AddItemName = string.Empty;
            OnPropertyChanged("AddItemName");
            // Refiltering with an empty string shows the room's full list again. It hides the add
            // button unless that list is empty.
            FilterItemsByString(string.Empty);
        }

        public bool ShowType { get; set; }

        /// <summary>
        /// Parameters that are not a PropertyInventory are ignored.
        /// </summary>
        public ICommand SelectInventoryCommand => new Command((object parameter) =>
        {
            if (parameter is PropertyInventory i)
            {
                SelectInventory(i);
            }
        });

        private IPropertyService Prop { get; set; }
        private IRoomRepository RoomSvc { get; set; }
        private IRoomInventoryRepository RoomInvSvc { get; set; }
        private IPropertyInventoryRepository PropertyInventoryRepository { get; set; }

        public EditRoomViewModel(IAppNavigation _app, IPageFactory _page, IPropertyService _prop, IRoomRepository _roomSvc, IRoomInventoryRepository _invSvc, IPropertyInventoryRepository _propertyInventoryRepository)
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
            SubHeaderTitle = "Edit Room";
            ArchiveSubHeaderButtonVisible = true;
            OnPropertyChanged("ArchiveSubHeaderButtonVisible");
            OnPropertyChanged("SubHeaderTitle");
            OnPropertyChanged("ShowSubView");
            // Subscriptions are made here, so the view model must exist before RoomsViewModel
            // sends the EditRoom message.
            RegisterMessaging();
        }

        public void RegisterMessaging()
        {
            // Search text from the EditRoom page arrives here and reruns the filter.
            MessagingCenter.Subscribe<EditRoom, string>(this, Messages.NewAddItem, (sender, arg) =>
            {
                FilterItemsByString(arg);
            });

            MessagingCenter.Subscribe<RoomsViewModel, PropertyRooms>(this, Messages.EditRoom, (sender, arg) =>
            {
                if (arg != null)
                {
                    App.Dialogs.ShowLoading("Loading...");

                    // The property is looked up by the room's PropertyUUID. When none matches,
                    // ThisProperty is null and the title code below copes with that.
                    ThisProperty = App.YourProperties.FirstOrDefault(c => c.UUID == arg.PropertyUUID);
                    ThisRoom = arg;
                    ShowType = false;
                    // FindIndex gives -1 when the room type is not in RoomTypes.
                    RoomTypeSelectedIndex = RoomTypes.FindIndex(a => a == ThisRoom.Type);
                    var DefaultInventory = InventoryFilters.GetFilter(arg.Type);

                    Inventory = new List<PropertyInventory>();
                    var roomInvIds = (ThisRoom.Inventory ?? new List<PropertyRoomInventory>()).Select(i => i.UUID);
                    // An item qualifies if its name is in the default list for the room type, if
                    // one of the room's links points at it, or if its UUID equals the UUID of one
                    // of the links.
                    foreach (var item in App.AllInventory.Where(o => DefaultInventory.Contains(o.Name) || ((arg.Inventory != null && arg.Inventory.Any(c => c.PropertyInventoryId == o.UUID))) || roomInvIds.Contains(o.UUID)))
                    {
                        // De-duplicated by name. The first item with a given name wins, so later
                        // items with the same name are dropped unless the room links them.
                        if (!Inventory.Any(i => i.Name == item.Name) || (arg.Inventory != null && arg.Inventory.Any(c => c.PropertyInventoryId == item.UUID)))
                            Inventory.Add(item);
                    }

                    if (Inventory != null)
                    {

                        // Only links that are not archived tick an item. An archived link leaves
                        // the item listed but unselected.
                        foreach (var inv in Inventory)
                        {
                            inv.Selected = false;
                            inv.SelectedImageSource = ImageSource.FromFile("unselected.png");

                            if (arg != null && arg.Inventory != null && arg.Inventory.Any(c => c.PropertyInventoryId == inv.UUID && !c.Archived))
                            {
                                inv.Selected = true;
                                inv.SelectedImageSource = ImageSource.FromFile("selected.png");
                            }
                        }

                        // Ticked items come first, then by SortOrder, the same order used after
                        // every toggle.
                        Inventory = Inventory.OrderByDescending(s => s.Selected).ThenBy(s => s.SortOrder).ToList();

                        Inventory = Inventory.Select(c =>
                        {
                            c.IsHidden = false;
                            return c;
                        }).ToList();

                        AddItemName = string.Empty;
                        OnPropertyChanged("Inventory");
                        OnPropertyChanged("FilteredInventory");
                    }

                    // The address is split at its first comma. For "1 High St, Town\nAB1" the
                    // title is "1 High St" and, off phones, the subheading is " TownAB1", with
                    // line breaks removed but the leading space kept.
                    if (ThisProperty?.Address?.Contains(",") == true)
                    {
                        PageTitle = ThisProperty.Address.Substring(0, ThisProperty.Address.IndexOf(","));
                        SubHeading = Device.Idiom == TargetIdiom.Phone ? "" : ThisProperty.Address.Substring(ThisProperty.Address.IndexOf(",") + 1).Replace("\n", "");
                    }
                    else
                    {
                        PageTitle = ThisProperty?.Address;
                        SubHeading = "";
                    }
                    
                    SubHeaderTitle = "Edit Room";

                    // Utility and Keys rooms show their own title in the subheader instead of the
                    // generic text.
                    if (ThisRoom.Type == "Utility" || ThisRoom.Type == "Keys")
                    {
                        SubHeaderTitle = "Edit " + ThisRoom.Title;
                    }

                    FilterItemsByString(string.Empty);
                    OnPropertyChanged("RoomTypeSelectedIndex");
                    OnPropertyChanged("ShowType");
                    OnPropertyChanged("SubHeaderTitle");
                    OnPropertyChanged("PageTitle");
                    OnPropertyChanged("SubHeading");
                    OnPropertyChanged("ShowSubHeading");
                    OnPropertyChanged("ThisRoom");

                    App.Dialogs.HideLoading();
                }

            });
        }

        private void FilterItemsByString(string filter)
        {
            bool found = false;

            var inventoryFilter = InventoryFilters.GetFilter(ThisRoom.Type, false);

            // Room types other than Compliance, Keys and Utility, and a null type, all search the
            // general Inventory group.
            string inventoryType = ThisRoom.Type ?? "Inventory";
            if (inventoryType != "Compliance" && inventoryType != "Keys" && inventoryType != "Utility")
            {
                inventoryType = "Inventory";
            }

            // The group test is substring containment in the type name, not equality. Results come
            // ticked-first, then by SortOrder.
            filtered = App.AllInventory.Where(x => x.Group != null && inventoryType.Contains(x.Group)).OrderByDescending(s => s.Selected).ThenBy(s => s.SortOrder).ToList();
            if (string.IsNullOrEmpty(filter))
            {
                // With no search text the room's own list is used directly, so only its items are
                // shown.
                filtered = Inventory;
            }
            else
            {
                // With search text the whole group is searched. The room's ticks, presence and
                // visibility are first copied onto the matching AllInventory entries by UUID.
                foreach (var i in Inventory)
                {
                    var allItem = App.AllInventory.FirstOrDefault(inv => inv.UUID == i.UUID);
                    allItem.IsHidden = i.IsHidden;
                    allItem.ItemIsPresent = i.ItemIsPresent;
                    allItem.Selected = i.Selected;
                    allItem.SelectedImageSource = allItem.Selected ? ImageSource.FromFile("selected.png") : ImageSource.FromFile("unselected.png");
                }
            }

            foreach (var item in filtered)
            {
                // The match is case-insensitive through ToLower, and an empty filter matches every
                // name.
                if (item.Name.ToLower().Contains(filter.ToLower()))
                {
                    var selectedItem = Inventory.FirstOrDefault(inv => inv.UUID == item.UUID);
                    // Items not in the room's list, or in it but unticked, are shown unticked.
                    if (selectedItem == null || !selectedItem.Selected)
                    {
                        item.Selected = false;
                        item.SelectedImageSource = ImageSource.FromFile("unselected.png");
                        
                    }

                    if (item.SelectedImageSource == null)
                    {
                        item.SelectedImageSource = ImageSource.FromFile("unselected.png");
                    }
                    found = true;
                    item.IsHidden = false;
                }
                else
                {
                    item.IsHidden = true;
                }
            }

            // The add button appears only when nothing matches, such as a search for a name no
            // item has, so a new item can be added instead.
            if (found)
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

        private void SelectInventory(PropertyInventory item)
        {
            // An item picked from a group-wide search may not be in the room's list yet. It is
            // then taken from filtered, added, and stored with InsertOrReplace before the toggle.
            var i = Inventory.FirstOrDefault(f => f.UUID == item.UUID);

            if (i == null)
            {
                i = filtered.FirstOrDefault(f => f.UUID == item.UUID);
                Inventory.Add(i);
                PropertyInventoryRepository.InsertOrReplace(i, setAsUpdated: true);
            }
            
            i.Selected = !i.Selected;
            i.Update = true;
            i.SelectedImageSource = i.Selected ? ImageSource.FromFile("selected.png") : ImageSource.FromFile("unselected.png");
            // Unticking marks the item archived, which is what makes Save write an archived link
            // for it.
            i.Archived = !i.Selected;

            // Resorted so ticked items lead.
            Inventory = Inventory.OrderByDescending(s => s.Selected).ThenBy(s => s.SortOrder).ToList();
            OnPropertyChanged("SelectedImageSource");
            OnPropertyChanged("Inventory");
            OnPropertyChanged("FilteredInventory");
        }

        private async void Save()
        {
            // The room's link list is rebuilt from scratch. Ticked items get active links and
            // unticked archived items get archived links. Items that are neither get no link at
            // all. A link keeps the UUID of the room's stored link to the same item, so the server, which merges by UUID, sees the change.
            var links = ThisRoom.Inventory;
            ThisRoom.Inventory = new List<PropertyRoomInventory>();

            foreach (var item in Inventory.ToList())
            {
                if (item.Selected)
                {
                    ThisRoom.Inventory.Add(new PropertyRoomInventory()
                    {
                        UUID = links?.FirstOrDefault(l => l.PropertyInventoryId == item.UUID)?.UUID,
                        PropertyInventoryId = item.UUID.Value,
                        PropertyRoomId = ThisRoom.UUID.Value,
                        Update = true,
                        Archived = false,
                        LastUpdated = DateTime.UtcNow
                    });
                }
                else if (item.Archived)
                {
                    ThisRoom.Inventory.Add(new PropertyRoomInventory()
                    {
                        UUID = links?.FirstOrDefault(l => l.PropertyInventoryId == item.UUID)?.UUID,
                        PropertyInventoryId = item.UUID.Value,
                        PropertyRoomId = ThisRoom.UUID.Value,
                        Update = true,
                        Archived = item.Archived,
                        LastUpdated = DateTime.UtcNow
                    });
                }
            }

            ThisRoom.Update = true;
            
            // Utility, Keys and Compliance rooms keep their type; others take the one chosen in
            // the picker.
            if (!(ThisRoom.Type == "Utility" || ThisRoom.Type == "Keys" || ThisRoom.Type == "Compliance"))
            {
                ThisRoom.Type = RoomTypes[RoomTypeSelectedIndex];
            }
            RoomSvc.InsertOrReplace(ThisRoom, setAsUpdated: true);

            // Each stored link of this room that has a UUID is deleted, and then each rebuilt link
            // is written, so the rebuilt links take the place of the stored ones.
            foreach (var i in RoomInvSvc.CustomList(r => ThisRoom.UUID != null && r.PropertyRoomId == ThisRoom.UUID).ToList())
            {
                if (i.UUID != null)
                    RoomInvSvc.Delete(i.UUID.Value);
            }

            foreach (var i in ThisRoom.Inventory)
            {
                RoomInvSvc.InsertOrReplace(i, setAsUpdated: true);
            }

            // The page is closed before RoomSaved is sent and the toast shown.
            await Navi.PopPageAsync();
            MessagingCenter.Send(this, Messages.RoomSaved, ThisRoom);
            App.Dialogs.Toast("Room saved");
        }
    }
}
