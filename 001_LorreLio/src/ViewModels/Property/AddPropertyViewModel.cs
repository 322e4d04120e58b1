/*
 * Backs the add-and-edit property screen: it fills its bindable fields from a property sent by
 * message, looks up addresses as the user types, and on save either updates the existing property
 * or inserts a new one. A new property also gets its contacts, a set of rooms and each room's
 * inventory items. RegisterMessaging runs in the constructor and wires three flows. The
 * AddProperty message resets the form, optionally copying a template property. The EditProperty
 * message loads a property into the form and sets ThisProperty. The AddressTextChanged message
 * starts an address search. SaveClick chooses update or insert by whether ThisProperty is set.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LorreLio.Helpers;
using LorreLio.Interfaces;
using LorreLio.Interfaces.AppServices;
using LorreLio.Models;
using LorreLio.Service;
using Xamarin.Forms;

namespace LorreLio.ViewModels.Property
{
    /// <summary>
    /// Uses plain auto-properties for most bound fields, so each change is announced by explicit
    /// OnPropertyChanged calls after the values are set rather than by the setters.
    /// </summary>
    public class AddPropertyViewModel : BaseViewModel, IViewModel
    {
        /// <summary>
        /// Holds the address suggestions shown under the address entry; each flow that resets the
        /// form replaces it with a new empty collection.
        /// </summary>
        private ObservableCollection<AddressList> _addresses;

        public ICommand SaveCommand => new Command(SaveClick);

        public ICommand SubHeaderArchiveCommand => new Command(Archive);

        /// <summary>
        /// Asks for confirmation first; answering no leaves the property and the navigation
        /// untouched.
        /// </summary>
        private async void Archive(object obj)
        {
            var result = await App.Dialogs.ConfirmAsync("Are you sure you want to archive this property?");
            if (result)
            {
                // Archiving only flags the property and stamps the time in UTC; the record is
                // updated in place, not removed.
                ThisProperty.Archived = true;
                ThisProperty.LastUpdated = DateTime.UtcNow;
                PropRepo.Update(ThisProperty, true);

                // Update Lists
                MessagingCenter.Send<AddPropertyViewModel, bool>(this, Messages.RoomAdded, true);
                // Sends two messages, RoomAdded with true and PropertyArchived with the property
                // itself, so subscribers can refresh their lists or drop this property.
                MessagingCenter.Send<AddPropertyViewModel, LorreLio.Models.Property>(this, Messages.PropertyArchived, ThisProperty);

                // Pops this page and then the page under it, with a 500 ms pause between the two
                // pops.
                await Navi.PopPageAsync();
                await Task.Delay(500);
                await Navi.PopPageAsync();
            }
        }

        public ICommand SearchCommand => new Command(SearchAddress);

        /// <summary>
        /// Handles a tap on a suggestion: an item whose Type is exactly "Address" is final and its
        /// text becomes the address, while any other type is treated as a group and its Id is used
        /// to fetch the addresses inside it.
        /// </summary>
        public ICommand SelectedAddressCommand => new Command((parameter) =>
        {
            var address = parameter as AddressList;
            if (address != null)
            {
                if (address.Type == "Address")
                {
                    SetAddress(address.FirstLine);
                }
                else
                {
                    GetMoreAddresses(address.Id);
                }
            }
        });

        /// <summary>
        /// Replaces the suggestion list with the contents of one address group. A null result
        /// leaves the old list and visibility as they were, though both change notifications are
        /// still raised.
        /// </summary>
        private async void GetMoreAddresses(string containerId)
        {
            var result = await PCAService.Current.GetAddressesAsync(containerId);
            if (result != null)
            {
                // Each suggestion shows "Text, Description", so a result with Text "1 High Street"
                // and Description "Town" is shown as "1 High Street, Town".
                Addresses = new ObservableCollection<AddressList>(result.Results
                    .Select(p => new AddressList
                    {
                        FirstLine = p.Text + ", " + p.Description,
                        Type = p.Type,
                        Id = p.Id
                    }).ToList());
                AddressesVisible = true;
                AddressesHeight = 300;
            }
            OnPropertyChanged("Addresses");
            OnPropertyChanged("AddressesVisible");
        }

        /// <summary>
        /// Height of the suggestion list: set to 300 while results are shown and to 0 to collapse
        /// it.
        /// </summary>
        public double AddressesHeight { get; set; }

        /// <summary>
        /// The property being edited. It stays null while adding, and SaveClick uses this to choose
        /// between update and insert.
        /// </summary>
        public LorreLio.Models.Property ThisProperty { get; set; }

        public ICommand PhotoCommand => new Command(PhotoClick);

        public ImageSource PropertyImageSource { get; set; }

        public ImageSource ProfileImageSource { get; set; }

        /// <summary>
        /// Beds and baths are kept as text for the entry fields and parsed with int.Parse on save;
        /// an empty or non-numeric value throws there, and the catch in SaveClick turns that into
        /// the general error toast.
        /// </summary>
        public string NumberofBeds { get; set; }

        public string NumberofBaths { get; set; }

        public string PostCode { get; set; }

        /// <summary>
        /// Controls whether the suggestion list is shown; it is set true only after a lookup
        /// returns a result.
        /// </summary>
        public bool AddressesVisible { get; set; }

        public string LandlordName { get; set; }

        public string LandlordPhone { get; set; }

        public string LandlordEmail { get; set; }

        /// <summary>
        /// Read from the signed-in user on every get, so a change to App.User shows after an
        /// IsAgent change notification.
        /// </summary>
        public bool IsAgent => App.User.IsAgent;

        public ObservableCollection<AddressList> Addresses
        {
            get { return _addresses; }
            set
            {
                SetObservableProperty(ref _addresses, value, nameof(Addresses));
            }
        }

        /// <summary>
        /// Picker choices for furnishing; a selected index maps straight to an entry here, and that
        /// entry's text is what gets saved.
        /// </summary>
        private List<string> furnished;

        public List<string> Furnished
        {
            get { return furnished; }
        }

        /// <summary>
        /// Picker choices for property type. SaveClick compares the saved text with "Flat" and
        /// "Terraced" when building default rooms, so these strings must keep that exact spelling.
        /// </summary>
        private List<string> propertyTypes;

        public List<string> PropertyTypes
        {
            get { return propertyTypes; }
        }

        private int furnishedSelectedIndex;

        /// <summary>
        /// Raises a change notification only when the index actually changes, so setting the same
        /// value twice notifies once.
        /// </summary>
        public int FurnishedSelectedIndex
        {
            get { return furnishedSelectedIndex; }
            set
            {
                // An index of -1, which IndexOf returns for an unknown stored value, is accepted
                // here; SaveClick then throws when it indexes the list with it, and the catch
                // shows the general error.
                if (furnishedSelectedIndex != value)
                {
                    furnishedSelectedIndex = value;
                    OnPropertyChanged("FurnishedSelectedIndex");
                }
            }
        }

        private int propTypeSelectedIndex;

        public int PropTypeSelectedIndex
        {
            get { return propTypeSelectedIndex; }
            set
            {
                if (propTypeSelectedIndex != value)
                {
                    propTypeSelectedIndex = value;
                    OnPropertyChanged("PropTypeSelectedIndex");
                }
            }
        }

        #region Services
        /// <summary>
        /// Services passed in through the constructor; all but Prop are used for the local reads
        /// and writes in this class.
        /// </summary>
        private IPropertyService Prop { get; set; }

        private IPropertyRepository PropRepo { get; set; }

        private IContactRepository ContRepo { get; set; }

        private IRoomRepository RoomRepo { get; set; }

        private IRoomInventoryRepository InvRepo { get; set; }
        #endregion

        /// <summary>
        /// Fills the picker lists before anything binds to them and subscribes to messages last, so
        /// a message handler always finds the lists and repositories in place.
        /// </summary>
        public AddPropertyViewModel(IAppNavigation _app, IPageFactory _page, IPropertyService _prop, IPropertyRepository _propSvc, IContactRepository _contSvc, IRoomRepository _roomRepo, IRoomInventoryRepository _invRepo)
        {
            furnished = new List<string>
            {
                "Unfurnished",
                "Furnished"
            };

            propertyTypes = new List<string>
            {
                "Semi-Detached House",
                "Detached House",
                "Terraced",
                "Flat",
                "Bungalow"
            };

            // Starts at index 1, "Furnished" and "Detached House"; the AddProperty handler resets
            // both to 0 before the form is shown for a new property.
            furnishedSelectedIndex = 1;
            propTypeSelectedIndex = 1;

            Navi = _app;
            PageFac = _page;
            Prop = _prop;
            ContRepo = _contSvc;
            PropRepo = _propSvc;
            RoomRepo = _roomRepo;
            InvRepo = _invRepo;


            // Header setup: the back button reads CANCEL, the save button reads DONE, and the menu
            // button is hidden.
            BackButtonVisible = true;
            MenuButtonVisible = false;
            SaveButtonVisible = true;
            BackText = "CANCEL";
            SaveText = "DONE";        

            AddressesVisible = false;
            OnPropertyChanged("AddressesVisible");
            RegisterMessaging();


        }

        /// <summary>
        /// Subscribes this instance to four messages; each handler runs on the same instance, so
        /// its fields carry state from one flow to the next.
        /// </summary>
        public void RegisterMessaging()
        {
            // Resets every form field to empty or its default before applying the optional
            // template, so nothing from an earlier edit carries over.
            MessagingCenter.Subscribe<DashboardViewModel, LorreLio.Models.Property>(this, Messages.AddProperty, (sender, arg) =>
            {
                PageTitle = "Add Property";
                AddressesHeight = 0;
                // Clearing ThisProperty makes the next save insert a new property, even when the
                // form was filled from a template.
                ThisProperty = null;
                PhotoBinary = null;
                NumberofBeds = "";
                NumberofBaths = "";
                PostCode = "";
                LandlordEmail = "";
                LandlordPhone = "";
                LandlordName = "";
                // Index 0 selects "Unfurnished" and "Semi-Detached House".
                FurnishedSelectedIndex = 0;
                PropTypeSelectedIndex = 0;
                // An empty room list makes SaveClick build the default rooms unless a template
                // replaces it below.
                Rooms = new List<PropertyRooms>();
                PropertyImageSource = "placeholderproperty.png";
                ProfileImageSource = "unknown.png";
                Addresses = new ObservableCollection<AddressList>();
                ArchiveSubHeaderButtonVisible = false;

                SubHeaderTitle = "Add Property";
                // A template is applied only when it is non-null and has a non-empty Address;
                // otherwise the form stays blank.
                if (arg != null)
                {
                    if (!string.IsNullOrEmpty(arg.Address))
                    {
                        PostCode = arg.Address;
          
                        NumberofBeds = arg.Beds.ToString();
                        NumberofBaths = arg.Bathrooms.ToString();
                        // IndexOf gives -1 when the template's stored text is not in the picker
                        // list.
                        PropTypeSelectedIndex = PropertyTypes.IndexOf(arg.PropertyType);
                        FurnishedSelectedIndex = Furnished.IndexOf(arg.Furnishings);
                        PhotoBinary = arg.PhotoBinary;
                        ImageUrl = arg.ImageUrl;
                        // A copy, so the rooms of the property they came from keep their own UUIDs.
                        Rooms = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PropertyRooms>>(Newtonsoft.Json.JsonConvert.SerializeObject(arg.Rooms));
                        // Each copied room and inventory item gets a fresh UUID, and each item is
                        // relinked to its room's new UUID through PropertyRoomId; the owning
                        // property's UUID is set later in SaveClick.
                        foreach(var room in Rooms)
                        {
                            room.UUID = Guid.NewGuid();
                            foreach(var item in room.Inventory)
                            {
                                item.PropertyRoomId = room.UUID.Value;
                                item.UUID = Guid.NewGuid();
                            }
                        }
                        PropertyImageSource = arg.Image;
                    }

                }

                // The fields above are auto-properties with no notification of their own, so each
                // bound name is raised here after all values are set.
                OnPropertyChanged("AddressesVisible");
                OnPropertyChanged("PropertyImageSource");
                OnPropertyChanged("NumberofBaths");
                OnPropertyChanged("NumberofBeds");
                OnPropertyChanged("PostCode");
                OnPropertyChanged("LandlordEmail");
                OnPropertyChanged("LandlordPhone");
                OnPropertyChanged("LandlordName");
                OnPropertyChanged("FurnishedSelectedIndex");
                OnPropertyChanged("PropTypeSelectedIndex");
                OnPropertyChanged("AddressesHeight");
                OnPropertyChanged("Addresses");
                OnPropertyChanged("SubHeaderTitle");
                OnPropertyChanged("ShowSubView");
                OnPropertyChanged("SaveSubHeaderButtonVisible");
                OnPropertyChanged("ArchiveSubHeaderButtonVisible");
                OnPropertyChanged("SubHeaderSaveText");
                OnPropertyChanged("IsAgent");

            });

            // Edit requests come from two senders, the view screen and the dashboard, and both go
            // through the same EditProperty method.
            MessagingCenter.Subscribe<ViewPropertyViewModel, LorreLio.Models.Property>(this, Messages.EditProperty, (sender, arg) => EditProperty(arg));

            MessagingCenter.Subscribe<DashboardViewModel, LorreLio.Models.Property>(this, Messages.EditProperty, (sender, arg) =>
            {
                EditProperty(arg);
            });

            // The address search is started by a message sent with this class as the sender type;
            // the string payload is not used, and the search reads PostCode instead.
            MessagingCenter.Subscribe<AddPropertyViewModel, string>(this, Messages.AddressTextChanged, (sender, arg) => AddressTextChanged());
        }

        /// <summary>
        /// Loads an existing property into the form, sets ThisProperty so the next save updates it,
        /// and shows the archive button.
        /// </summary>
        private void EditProperty(LorreLio.Models.Property arg)
        {
            // Collapses any open suggestion list; the list itself is cleared further down.
            AddressesHeight = 0;
            if (arg.PhotoBinary != null)
            {
                PropertyImageSource = ImageSource.FromStream(() => new System.IO.MemoryStream(arg.PhotoBinary));
            }

            if (!string.IsNullOrEmpty(arg.ImageUrl))
            {
                PropertyImageSource = ImageSource.FromUri(new Uri(arg.ImageUrl));
            }
            PhotoBinary = arg.PhotoBinary;
            ImageUrl = arg.ImageUrl;
            NumberofBaths = arg.Bathrooms.ToString();
            PropertyImageSource = arg.Image;
            NumberofBeds = arg.Beds.ToString();
            PostCode = arg.Address;
            // Takes this property's first landlord contact.
            var Landlord = ContRepo.List().ToList().FirstOrDefault(c => c.ContactType == PropertyContact.ContactTypes.Landlord && c.PropertyUUID == arg.UUID);
            if (Landlord != null)
            {
                LandlordEmail = Landlord.EmailAddress;
                LandlordPhone = Landlord.PhoneNumber;
                LandlordName = Landlord.Name;
            }
            else
            {
                // With no landlord contact for this property, the landlord fields are blanked so
                // values from an earlier form are not shown.
                LandlordEmail = LandlordPhone = LandlordName = "";
            }

            // A stored value missing from the picker lists gives index -1, which makes a later
            // save fail into the general error toast.
            FurnishedSelectedIndex = Furnished.IndexOf(arg.Furnishings);
            PropTypeSelectedIndex = PropertyTypes.IndexOf(arg.PropertyType);
            ArchiveSubHeaderButtonVisible = true;
            // Setting ThisProperty here is what sends the next SaveClick down the update branch.
            ThisProperty = arg;
            Addresses = new ObservableCollection<AddressList>();
            OnPropertyChanged("Addresses");

            AddressesVisible = false;
            SubHeaderTitle = "Edit Property";

            OnPropertyChanged("AddressesVisible");
            OnPropertyChanged("PropertyImageSource");
            OnPropertyChanged("NumberofBeds");
            OnPropertyChanged("NumberofBaths");
            OnPropertyChanged("PostCode");
            OnPropertyChanged("LandlordEmail");
            OnPropertyChanged("LandlordPhone");
            OnPropertyChanged("LandlordName");
            OnPropertyChanged("FurnishedSelectedIndex");
            OnPropertyChanged("PropTypeSelectedIndex");
            OnPropertyChanged("AddressesHeight");
            OnPropertyChanged("SubHeaderTitle");
            OnPropertyChanged("ShowSubView");
            OnPropertyChanged("SaveSubHeaderButtonVisible");
            OnPropertyChanged("SubHeaderSaveText");
            OnPropertyChanged("ArchiveSubHeaderButtonVisible");
            OnPropertyChanged("IsAgent");
            PageTitle = "Edit Property";
        }

        /// <summary>
        /// File path of the last picked photo; it is set by PhotoClick and is not used in the save.
        /// </summary>
        public string ImageSourceUrl { get; set; }

        public string ImageUrl { get; set; }

        /// <summary>
        /// Raw bytes of the photo that SaveClick stores on the property; it is copied from a
        /// template or edited property and replaced by PhotoClick.
        /// </summary>
        public byte[] PhotoBinary { get; set; }

        //Defult rooms added when property is saved.
        public List<PropertyRooms> Rooms { get; private set; }

        /// <summary>
        /// The command parameter picks the target: the text "Property" updates the property image
        /// and anything else updates the profile image. PhotoBinary is replaced whichever target
        /// was picked.
        /// </summary>
        private async void PhotoClick(object obj)
        {
            var result = await ImageHelper.GetPhoto(false, true, false);
            // A null result, such as when no photo is chosen, leaves all image fields unchanged.
            if (result != null)
            {
                ImageSourceUrl = result.FilePath;
                PhotoBinary = result.bytes;
                if (obj.ToString() == "Property")
                {
                    PropertyImageSource = result?.ImgSource ?? PropertyImageSource;
                    OnPropertyChanged("PropertyImageSource");
                }
                else
                {
                    ProfileImageSource = result?.ImgSource ?? PropertyImageSource;
                    OnPropertyChanged("ProfileImageSource");
                }
            }
        }

        /// <summary>
        /// Any exception in either branch, such as a parse failure, an index of -1 or a repository
        /// error, is caught, and the page then stays open with the general error toast.
        /// </summary>
        private async void SaveClick(object obj)
        {
            try
            {
                // Update is chosen only when a property was loaded for editing and it has a UUID;
                // otherwise a new property is inserted.
                if (ThisProperty != null && ThisProperty.UUID != null)
                {
                    App.Dialogs.ShowLoading("Saving Property...");
                    // The index is used as is, so -1 from an unknown stored value throws here.
                    ThisProperty.Furnishings = Furnished[furnishedSelectedIndex];
                    ThisProperty.Address = PostCode;
                    ThisProperty.PropertyType = PropertyTypes[PropTypeSelectedIndex];
                    ThisProperty.ImageUrl = ImageUrl;
                    ThisProperty.PhotoBinary = PhotoBinary;
                    ThisProperty.Beds = int.Parse(NumberofBeds);
                    ThisProperty.Bathrooms = int.Parse(NumberofBaths);

                    // Uses the same landlord lookup as the edit screen (this property's). If no
                    // landlord exists, no landlord contact is created on update.
                    var landlord = ContRepo.List().ToList().FirstOrDefault(c => c.ContactType == PropertyContact.ContactTypes.Landlord && c.PropertyUUID == ThisProperty.UUID);
                    if (landlord != null)
                    {
                        if (App.User.IsAgent)
                        {
                            landlord.Name = LandlordName;
                            landlord.EmailAddress = LandlordEmail;
                            landlord.PhoneNumber = LandlordPhone;
                        }
                        else
                        {
                            landlord.Name = App.User.LastName;
                            landlord.EmailAddress = App.User.Email;
                            landlord.PhoneNumber = App.User.MobileNumber ?? "";
                        }
                        // The changed landlord contact is written before the property is updated.
                        ContRepo.InsertOrReplace(landlord, true);
                    }


                    PropRepo.Update(ThisProperty, true);

                    // Sends RoomAdded with true and PropertyUpdated with the property so
                    // subscribers can refresh, then leaves the page before hiding the loading
                    // dialog and showing the toast.
                    MessagingCenter.Send<AddPropertyViewModel, bool>(this, Messages.RoomAdded, true);

                    MessagingCenter.Send<AddPropertyViewModel, LorreLio.Models.Property>(this, Messages.PropertyUpdated, ThisProperty);


                    await Navi.PopPageAsync();

                    App.Dialogs.HideLoading();

                    App.Dialogs.Toast("Property Updated");
                }
                else
                {
                    App.Dialogs.ShowLoading("Adding Property...");
                    // The landlord contact is built from the form first, and for users who are not
                    // agents it is overwritten further down.
                    var landlord = new PropertyContact
                    {
                        Add = true,
                        EmailAddress = LandlordEmail,
                        Name = LandlordName,
                        PhoneNumber = LandlordPhone,
                        ContactType = PropertyContact.ContactTypes.Landlord,
                        IsPrimaryContact = true
                    };

                    // SortOrder and Id both take the current count of App.YourProperties. With
                    // three properties already listed, both become 3; with no list yet, both
                    // become 0.
                    var newProperty = new LorreLio.Models.Property
                    {
                        SortOrder = App.YourProperties?.Count ?? 0,
                        UUID = Guid.NewGuid(),
                        Id = App.YourProperties?.Count ?? 0,
                        Add = true,
                        Beds = int.Parse(NumberofBeds),
                        Bathrooms = int.Parse(NumberofBaths),
                        Furnishings = Furnished[furnishedSelectedIndex],
                        Address = PostCode,
                        PropertyType = PropertyTypes[PropTypeSelectedIndex],
                        ImageUrl = ImageUrl,
                        PhotoBinary = PhotoBinary
                    };

                    // The property row is inserted before its contacts, rooms and inventory, which
                    // all point back to it through newProperty.UUID, set a few lines above.
                    PropRepo.Insert(newProperty);

                    landlord.PropertyUUID = newProperty.UUID;

                    newProperty.Contacts = new List<PropertyContact>();
                    newProperty.Reports = new List<PropertyReport>();

                    // An agent's own details go into a separate contact that is not primary. Its
                    // type is Agent when UserType is Agent and Clerk otherwise, and it is added to
                    // the property's contacts.
                    if (App.User.IsAgent)
                    {
                        var agentContact = new PropertyContact
                        {
                            Add = true,
                            EmailAddress = App.User.Email,
                            Name = App.User.LastName,
                            PhoneNumber = App.User.MobileNumber ?? "",
                            ContactType = App.User.UserType == UserType.Agent ? PropertyContact.ContactTypes.Agent : PropertyContact.ContactTypes.Clerk,
                            IsPrimaryContact = false,
                            PropertyUUID = newProperty.UUID,
                            PhotoUrl = App.User.PhotoUrl
                        };
                        ContRepo.Insert(agentContact);
                        newProperty.Contacts.Add(agentContact);
                    }
                    else
                    {
                        // A user who is not an agent becomes the landlord, and the landlord fields
                        // typed into the form are replaced.
                        landlord.Name = App.User.LastName;
                        landlord.EmailAddress = App.User.Email;
                        landlord.PhoneNumber = App.User.MobileNumber ?? "";
                        landlord.PhotoUrl = App.User.PhotoUrl;
                    }

                    // The landlord is saved only if at least one of email, name or phone is
                    // non-empty; an agent who leaves all three blank adds a property with no
                    // landlord contact.
                    if(!string.IsNullOrEmpty(landlord.EmailAddress) || !string.IsNullOrEmpty(landlord.Name) || !string.IsNullOrEmpty(landlord.PhoneNumber))
                    {
                        ContRepo.Insert(landlord);
                        newProperty.Contacts.Add(landlord);
                    }
                    


                    #region Rooms
                    // Rooms copied from a template are used as they are; only an empty or null
                    // list leads to the generated default rooms.
                    if (Rooms != null && Rooms.Count > 0)
                    {
                        newProperty.Rooms = Rooms;
                    }
                    else
                    {
                        // Eight rooms are always generated. Sort orders of 1, 2 and 3 keep
                        // Compliance, Keys and Utilities first, 1000 puts Summary Comments last,
                        // and every other room gets 10.
                        newProperty.Rooms = new List<PropertyRooms>
                    {
                        new PropertyRooms
                        {
                            SortOrder= 1,
                            Title = "Compliance",
                            Type = "Compliance",
                            PropertyUUID = newProperty.UUID,
                            UUID = Guid.NewGuid()
                        },
                        new PropertyRooms
                        {
                            SortOrder= 2,
                            Title = "Keys",
                            Type = "Keys",
                            PropertyUUID = newProperty.UUID,
                             UUID = Guid.NewGuid()
                        },
                        new PropertyRooms
                        {
                            SortOrder= 3,
                            Title = "Utilities",
                            Type = "Utility",
                            PropertyUUID = newProperty.UUID,
                             UUID = Guid.NewGuid()
                        },
                        new PropertyRooms
                        {
                            SortOrder= 10,
                            Title = "Hallway & Stairs",
                            Type = "Hallway & Stairs",
                            PropertyUUID = newProperty.UUID,
                             UUID = Guid.NewGuid()
                        },
                        new PropertyRooms
                        {
                            SortOrder= 10,
                            Title = "Kitchen",
                            Type = "Kitchen",
                            PropertyUUID = newProperty.UUID,
                             UUID = Guid.NewGuid()
                        },
                        new PropertyRooms
                        {
                            SortOrder= 10,
                            Title = "Store Room",
                            Type = "Store Room",
                            PropertyUUID = newProperty.UUID,
                             UUID = Guid.NewGuid()
                        },
                        new PropertyRooms
                        {
                            SortOrder= 10,
                            Title = "Reception Room",
                            Type = "Reception Room",
                            PropertyUUID = newProperty.UUID,
                             UUID = Guid.NewGuid()
                        },
                        new PropertyRooms
                        {
                            SortOrder= 1000,
                            Title = "Summary Comments",
                            Type = "Summary Comments",
                            PropertyUUID = newProperty.UUID,
                             UUID = Guid.NewGuid()
                        },
                            
                    };

                        // A flat gets a Communal Entrance, while any other type gets Porch, Dining
                        // Room, Outside Front and Outside Back.
                        if (newProperty.PropertyType == "Flat")
                        {
                            newProperty.Rooms.Add(new PropertyRooms
                            {
                                SortOrder = 10,
                                Title = "Communal Entrance",
                                Type = "Communal Entrance",
                                PropertyUUID = newProperty.UUID,
                                UUID = Guid.NewGuid()
                            });
                        }
                        else
                        {
                            newProperty.Rooms.Add(new PropertyRooms
                            {
                                SortOrder = 10,
                                Title = "Porch",
                                Type = "Porch",
                                PropertyUUID = newProperty.UUID,
                                UUID = Guid.NewGuid()
                            });
                            newProperty.Rooms.Add(new PropertyRooms
                            {
                                SortOrder = 10,
                                Title = "Dining Room",
                                Type = "Dining Room",
                                PropertyUUID = newProperty.UUID,
                                UUID = Guid.NewGuid()
                            });
                            newProperty.Rooms.Add(new PropertyRooms
                            {
                                SortOrder = 10,
                                Title = "Outside Front",
                                Type = "Outside Front",
                                PropertyUUID = newProperty.UUID,
                                UUID = Guid.NewGuid()
                            });
                            newProperty.Rooms.Add(new PropertyRooms
                            {
                                SortOrder = 10,
                                Title = "Outside Back",
                                Type = "Outside Back",
                                PropertyUUID = newProperty.UUID,
                                UUID = Guid.NewGuid()
                            });
                        }
                        // Garage and Kitchen Utility Room are added for every type except Flat and
                        // Terraced. A detached house with 3 beds and 2 baths gets 8 + 4 + 2 + 3 +
                        // 2 = 19 rooms; a flat with 2 beds and 1 bath gets 8 + 1 + 2 + 1 = 12.
                        if (newProperty.PropertyType != "Flat" && newProperty.PropertyType != "Terraced")
                        {
                            newProperty.Rooms.Add(new PropertyRooms
                            {
                                SortOrder = 10,
                                Title = "Garage",
                                Type = "Garage",
                                PropertyUUID = newProperty.UUID,
                                UUID = Guid.NewGuid()
                            });
                            newProperty.Rooms.Add(new PropertyRooms
                            {
                                SortOrder = 10,
                                Title = "Kitchen Utility Room",
                                Type = "Kitchen Utility Room",
                                PropertyUUID = newProperty.UUID,
                                UUID = Guid.NewGuid()
                            });
                        }



                        // One room per bed, titled "Bedroom 1", "Bedroom 2" and so on; a count of
                        // 0 or less adds none, and the same holds for bathrooms.
                        for (int x = 1; x <= newProperty.Beds; x++)
                        {
                            newProperty.Rooms.Add(new PropertyRooms
                            {
                                SortOrder = 10,
                                Title = "Bedroom " + x,
                                Type = "Bedroom",
                                PropertyUUID = newProperty.UUID,
                                UUID = Guid.NewGuid()
                            });
                        }
                        for (int y = 1; y <= newProperty.Bathrooms; y++)
                        {
                            newProperty.Rooms.Add(new PropertyRooms
                            {
                                SortOrder = 10,
                                Title = "Bathroom " + y,
                                Type = "Bathroom",
                                PropertyUUID = newProperty.UUID,
                                UUID = Guid.NewGuid()
                            });
                        }
                    }

                    // Runs for template and generated rooms alike, so every room is tied to the
                    // new property and marked as added before it is inserted.
                    foreach (var room in newProperty.Rooms)
                    {
                        room.PropertyUUID = newProperty.UUID;
                        room.Add = true;
                        RoomRepo.Insert(room);

                        // Only rooms whose Inventory is null get a default list, so the items
                        // copied from a template are kept.
                        if (room.Inventory == null)
                        {
                            // The filter is chosen by room type and by whether the furnishing text
                            // contains "Unfurnished".
                            var filter = InventoryFilters.GetFilter(room.Type, newProperty.Furnishings.Contains("Unfurnished"));

                            // Each catalogue item whose name is in the filter becomes a new room
                            // inventory entry with a fresh UUID, linked to the catalogue item by
                            // PropertyInventoryId.
                            room.Inventory = App.AllInventory.Where(o => filter.Contains(o.Name)).Select(i => new PropertyRoomInventory()
                            {
                                PropertyInventoryId = i.UUID.Value,
                                Add = true,
                                UUID = Guid.NewGuid()
                            }).ToList();
                        }
                        // Each item is linked to its room before insertion, which also covers
                        // template items whose room already had this UUID.
                        foreach (var o in room.Inventory)
                        {
                            o.PropertyRoomId = room.UUID.Value;
                            InvRepo.Insert(o);
                        }
                    }
                  

                    #endregion

                    // The new property is added to the user's list in memory, so the lists update
                    // without another read from storage.
                    if (App.User.Properties == null)
                    {
                        App.User.Properties = new List<LorreLio.Models.Property>();
                    }
                    App.User.Properties.Add(newProperty);

                    if (App.PropertySummaries == null)
                    {
                        App.PropertySummaries = new List<PropertySummaryViewModel>();
                    }
                    // Only a property that is not archived gets a summary entry.
                    if (!newProperty.Archived)
                    {
                        App.PropertySummaries.Add(new PropertySummaryViewModel(newProperty, false, false));
                    }
                    // App.YourProperties now refers to the same list as App.User.Properties, so
                    // the next new property's SortOrder and Id count this one.
                    App.YourProperties = App.User.Properties;

                    // On insert, RoomAdded carries the new property's UUID instead of the true
                    // sent on update or archive.
                    MessagingCenter.Send<AddPropertyViewModel, Guid>(this, Messages.RoomAdded, newProperty.UUID.Value);

                    await Navi.PopPageAsync();

                    App.Dialogs.HideLoading();

                    App.Dialogs.Toast("Property Added");

                }

            }
            catch (Exception)
            {
                // Hides the loading dialog shown by either branch, since the exception skips the
                // hide call in that branch.
                App.Dialogs.HideLoading();
                App.Dialogs.Toast(Messages.GeneralError);
            }

        }

        private void SearchAddress(object obj)
        {
        }

        /// <summary>
        /// Applies the chosen address only when it differs from the current text. The list is
        /// hidden, but AddressesHeight is left unchanged.
        /// </summary>
        private void SetAddress(string address)
        {
            if (address != PostCode)
            {
                PostCode = address;
                AddressesVisible = false;
                OnPropertyChanged("AddressesVisible");
                OnPropertyChanged("PostCode");
            }
        }

        /// <summary>
        /// Collapses the suggestion list first. A lookup is then made only when the address text is
        /// 1 to 19 characters long and a connection is available, so "SW1A" is looked up while an
        /// empty or 20-character text just leaves the list collapsed.
        /// </summary>
        private async void AddressTextChanged()
        {
            AddressesHeight = 0;
            if (PostCode.Length > 0 && PostCode.Length < 20 && IsInternetConnection())
            {
                var result = await PCAService.Current.GetAddressGroupsAsync(PostCode);
                // A null result keeps the previous suggestions and height.
                if (result != null)
                {
                    Addresses = new ObservableCollection<AddressList>(result.Results
                        .Select(p => new AddressList
                        {
                            FirstLine = p.Text + ", " + p.Description,
                            Type = p.Type,
                            Id = p.Id
                        }).ToList());
                    AddressesVisible = true;
                    AddressesHeight = 300;
                }
                OnPropertyChanged("Addresses");
                OnPropertyChanged("AddressesVisible");
                OnPropertyChanged("Addresses");
                OnPropertyChanged("AddressesVisible");
            }

            // Raised on every path, so the collapse at the start reaches the view even when no
            // lookup is made.
            OnPropertyChanged("AddressesHeight");
        }
    }
}
