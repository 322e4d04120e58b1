/*
 * Drives the add-contact form for one property. Whenever one of three view models sends the
 * AddContact message with a property UUID, SetupAddContact clears the form, selects the default
 * contact type and builds the title from that property's address. The contact-type picker index
 * sets IsAgent, which swaps the placeholder image, and PhotoClick can replace that image with a
 * picked photo. Saving checks email, phone and name, stores a new PropertyContact through the
 * contact repository, pops the page and broadcasts ContactSaved with the new contact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using LorreLio.Helpers;
using LorreLio.Interfaces;
using LorreLio.Interfaces.AppServices;
using LorreLio.Models;
using Plugin.DeviceInfo;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LorreLio.ViewModels.Property.Contacts
{
    public class AddContactViewModel : BaseViewModel, IViewModel
    {
        private bool isAgent;

        public int? ID { get; set; }
        public Guid? PropertyId { get; set; }
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
        public string Address { get; set; }
        public bool ReportHeader { get; set; }

        /// <summary>
        /// Setting this picks the placeholder image: the company logo for an agent and the person
        /// photo otherwise. The string converts implicitly to a file ImageSource. This setter
        /// raises only the image change; the caller raises the change to IsAgent itself.
        /// </summary>
        public bool IsAgent
        {
            get { return isAgent; }
            set
            {
                isAgent = value;
                if (value)
                {
                    ContactImageSource = "contactcompanylogo.png";
                    OnPropertyChanged("ContactImageSource");
                }
                else
                {
                    ContactImageSource = "contacttenantphoto.png";
                    OnPropertyChanged("ContactImageSource");
                }
            }
        }

        public byte[] PhotoBinary { get; set; }

        public ImageSource ContactImageSource { get; set; }

        public ICommand PhotoCommand
        {
            get
            {
                return new Command(PhotoClick);
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new Command(Add);
            }
        }

        private int contactTypeSelectedIndex = 1;

        public int ContactTypeSelectedIndex
        {
            get { return contactTypeSelectedIndex; }
            // The body runs only when the value actually changes, so assigning the current value
            // raises nothing and leaves IsAgent and the image as they are. Index 0 is the only
            // index that makes the contact an agent.
            set
            {
                if (contactTypeSelectedIndex != value)
                {
                    contactTypeSelectedIndex = value;
                    OnPropertyChanged("ContactTypeSelectedIndex");
                    if (value == 0)
                    { IsAgent = true; }
                    else
                    {
                        IsAgent = false;
                    }
                    OnPropertyChanged("IsAgent");
                }
            }
        }

        /// <summary>
        /// The order of this list matters because Add casts the selected index straight to
        /// PropertyContact.ContactTypes, so the entry at position 2 becomes the enum value numbered
        /// 2.
        /// </summary>
        private List<string> contactTypes = new List<string>() { "Additional Agent", "Landlord", "Tenant" };

        public List<string> ContactTypes
        {
            get { return contactTypes; }
        }

        private IPropertyService Prop { get; set; }

        private IContactRepository ContRepo { get; set; }

        public AddContactViewModel(IAppNavigation _app, IPageFactory _page, IPropertyService _prop, IContactRepository _contSvc)
        {
            Navi = _app;
            PageFac = _page;
            Prop = _prop;
            ContRepo = _contSvc;

            BackButtonVisible = true;
            MenuButtonVisible = false;
            SaveButtonVisible = true;
            PageTitle = "Add a contact";
            BackText = "CANCEL";
            SaveText = "SAVE";

            RegisterMessaging();
        }

        public void RegisterMessaging()
        {
            // MessagingCenter matches subscriptions by sender type, so each view model that can
            // open this form needs its own subscription. All three lead to the same reset.
            MessagingCenter.Subscribe<BaseReportViewModel, Guid?>(this, LorreLio.Helpers.Messages.AddContact, (sender, arg) =>
            {
                SetupAddContact(arg);
            });

            MessagingCenter.Subscribe<WearAndTearViewModel, Guid?>(this, LorreLio.Helpers.Messages.AddContact, (sender, arg) =>
            {
                SetupAddContact(arg);
            });

            MessagingCenter.Subscribe<ContactsViewModel, Guid?>(this, LorreLio.Helpers.Messages.AddContact, (sender, arg) =>
            {
                SetupAddContact(arg);
            });
        }

        /// <summary>
        /// The property with UUID arg must be in App.YourProperties. If it is not, FirstOrDefault
        /// returns null and the first use of selectedProperty throws.
        /// </summary>
        private void SetupAddContact(Guid? arg)
        {
            var selectedProperty = App.YourProperties.Where(c => c.UUID == arg).FirstOrDefault();
            Name = string.Empty;
            EmailAddress = string.Empty;
            PhoneNumber = string.Empty;
            Address = string.Empty;
            ReportHeader = false;
            // When the index is already 1, the setter skips its body, so this line does not reset
            // the image. The direct assignment two lines down does that.
            ContactTypeSelectedIndex = 1;
            PropertyId = selectedProperty.UUID;
            ContactImageSource = ImageSource.FromFile("contacttenantphoto.png");
            PhotoBinary = null;
            SubHeaderTitle = "Add Contact";
            // The address is split at its first comma. For "Flat 2, Main Road", PageTitle becomes
            // "Flat 2". On anything but a phone, SubHeading becomes " Main Road", keeping the
            // leading space and dropping any newlines.
            if (selectedProperty.Address.Contains(","))
            {
                PageTitle = selectedProperty.Address.Substring(0, selectedProperty.Address.IndexOf(","));
                SubHeading = Device.Idiom == TargetIdiom.Phone ? "" :  selectedProperty.Address.Substring(selectedProperty.Address.IndexOf(",") + 1).Replace("\n", "");
            }
            else
            {
                PageTitle = selectedProperty.Address;
                SubHeading = "";
            }

            // The properties above were assigned directly, so the bindings see the new values only
            // after these notifications.
            OnPropertyChanged("SubHeaderTitle");
            OnPropertyChanged("ShowSubView");
            OnPropertyChanged("PageTitle");
            OnPropertyChanged("ID");
            OnPropertyChanged("PropertyId");
            OnPropertyChanged("Name");
            OnPropertyChanged("EmailAddress");
            OnPropertyChanged("Address");
            OnPropertyChanged("PhoneNumber");
            OnPropertyChanged("SubHeading");
            OnPropertyChanged("ShowSubHeading");
            OnPropertyChanged("ContactImageSource");
            OnPropertyChanged("PhotoBinary");
            OnPropertyChanged("ReportHeader");
            OnPropertyChanged("ContactTypeSelectedIndex");
        }

        /// <summary>
        /// The checks run in the order email, phone, name. The first one that fails shows its toast
        /// and returns before anything is stored.
        /// </summary>
        private async void Add(object obj)
        {
            if (!ValidationHelper.ValidEmail(EmailAddress))
            {
                App.Dialogs.Toast("Please enter a valid email address");
                return;
            }

            if (!ValidationHelper.ValidPhone(PhoneNumber))
            {
                App.Dialogs.Toast("Please enter a valid phone number");
                return;
            }

            if (string.IsNullOrWhiteSpace(Name))
            {
                App.Dialogs.Toast("Please enter a name");
                return;
            }

            var newContact = new PropertyContact();
            newContact.Add = true;
            newContact.EmailAddress = EmailAddress;
            newContact.Name = Name;
            newContact.PhoneNumber = PhoneNumber;
            newContact.IsPrimaryContact = false;
            newContact.ContactType = (PropertyContact.ContactTypes)ContactTypeSelectedIndex;
            // Each save creates a fresh UUID to identify the contact, and ContactsViewModel later
            // matches edits by this UUID.
            newContact.UUID = Guid.NewGuid();
            newContact.PhotoBinary = PhotoBinary;
            newContact.Address = Address;
            newContact.ReportHeader = ReportHeader;
            newContact.PropertyUUID = PropertyId;
            ContRepo.InsertOrReplace(newContact);

            // The page is popped before ContactSaved is sent. ContactsViewModel adds the contact
            // to its list only when PropertyUUID matches the property it is showing.
            await Navi.PopPageAsync();
            MessagingCenter.Send(this, Helpers.Messages.ContactSaved, newContact);
        }

        /// <summary>
        /// If ImageHelper.GetPhoto returns null, the photo and image stay as they were. Otherwise
        /// the raw bytes are kept for saving, and the preview switches to the photo's ImgSource, or
        /// keeps the current image if ImgSource is null.
        /// </summary>
        private async void PhotoClick(object obj)
        {
            var photo = await ImageHelper.GetPhoto();
            if (photo != null)
            {
                PhotoBinary = photo.bytes;
                if (obj.ToString() == "Property")
                {
                    ContactImageSource = photo?.ImgSource ?? ContactImageSource;
                    OnPropertyChanged("ContactImageSource");
                }
                else
                {
                    ContactImageSource = photo?.ImgSource ?? ContactImageSource;
                    OnPropertyChanged("ContactImageSource");
                }
            }
        }
    }
}
