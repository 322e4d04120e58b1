/*
 * Backs the screen that edits one property contact. A PropertyContact sent by ContactsViewModel
 * with the EditContact message fills the bindable fields, the page title and the photo. The user
 * may then pick a photo, change the contact type, save or archive. Save and archive each write
 * through the contact repository, send ContactSaved with the written contact and pop the page. The
 * type list index and IsAgent are kept in step, and IsAgent picks the placeholder image, so the
 * order of assignments in the message handler decides which image ends up shown.
 */
using LorreLio.Helpers;
using LorreLio.Models;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using System.Xml.Serialization;
using Plugin.Messaging;
using Xamarin.Essentials;
using System.Linq;
using LorreLio.Service;
using LorreLio.Interfaces;
using LorreLio.Interfaces.AppServices;

namespace LorreLio.ViewModels.Property.Contacts
{
    public class EditContactViewModel : BaseViewModel, IViewModel
    {
        private bool isAgent = false;
        /// <summary>
        /// Order matters: the selected index is cast straight to PropertyContact.ContactTypes on
        /// save, and index 0 is the one treated as an agent.
        /// </summary>
        List<string> contactTypes = new List<string>()
        {
            "Additional Agent",
            "Landlord",
            "Tenant",
        };

        /// <summary>
        /// Starts on the second entry, so a fresh form shows Landlord until a message or the user
        /// changes it.
        /// </summary>
        int contactTypeSelectedIndex = 1;

        public Guid? ID { get; set; }
        public Guid? PropertyId { get; set; }
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// Setting this swaps the placeholder to the company logo for agents or the person photo
        /// otherwise, replacing any photo already shown. IsAgent itself is not announced here, so
        /// callers raise its change.
        /// </summary>
        public bool IsAgent
        {
            get { return isAgent; }
            set
            {
                isAgent = value;
                if (value == true)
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
        public bool ReportHeader { get; set; }
        public byte[] PhotoBinary { get; set; }
        public ImageSource ContactImageSource { get; set; }

        /// <summary>
        /// Each getter builds a new Command on every read; the handlers keep no per-command state.
        /// </summary>
        public ICommand PhotoCommand => new Command(PhotoClick);
        public ICommand SubHeaderArchiveCommand => new Command(Archive);
        public override ICommand SaveCommand => new Command(Add);

        public List<string> ContactTypes => contactTypes;

        /// <summary>
        /// Only a real change does anything: it raises the index change, sets IsAgent from whether
        /// the index is 0, and announces IsAgent. Setting the same value again leaves the image
        /// untouched.
        /// </summary>
        public int ContactTypeSelectedIndex
        {
            get
            {
                return contactTypeSelectedIndex;
            }
            set
            {
                if (contactTypeSelectedIndex != value)
                {
                    contactTypeSelectedIndex = value;
                    OnPropertyChanged("ContactTypeSelectedIndex");
                    if (value == 0)
                    {
                        IsAgent = true;
                    }
                    else
                    {
                        IsAgent = false;
                    }
                    OnPropertyChanged("IsAgent");
                }
            }
        }

        /// <summary>
        /// Archiving flags the stored contact as Archived and updates it rather than removing it.
        /// ID must already hold a value, as set by the EditContact message.
        /// </summary>
        private async void Archive(object obj)
        {
            if (await App.Dialogs.ConfirmAsync("Are you sure you want to archive this contact?"))
            {
                var c = ContRepo.GetById(ID.Value);

                c.Archived = true;
                ContRepo.Update(c, setAsUpdated: true);
                // Listeners get the same ContactSaved message as after a save, carrying the
                // archived contact.
                MessagingCenter.Send(this, Helpers.Messages.ContactSaved, c);

                await Navi.PopPageAsync();
            }
        }

        private IPropertyService Prop { get; set; }
        private IContactRepository ContRepo { get; set; }

        /// <summary>
        /// Dependencies arrive by injection. Because the subscription is made here, the instance
        /// must exist before ContactsViewModel sends EditContact.
        /// </summary>
        public EditContactViewModel(
            IAppNavigation _app, IPageFactory _page
            , IPropertyService _prop, IContactRepository _contSvc)
        {
            Navi = _app;
            PageFac = _page;
            Prop = _prop;
            ContRepo = _contSvc;
            BackButtonVisible = true;
            MenuButtonVisible = false;
            SaveButtonVisible = true;
            BackText = "CANCEL";
            SaveText = "SAVE";

            ArchiveSubHeaderButtonVisible = true;
            OnPropertyChanged("ArchiveSubHeaderButtonVisible");

            RegisterMessaging();


        }


        public void RegisterMessaging()
        {
            // The subscriber key is the shared ContactsViewModel instance rather than this view
            // model, and the null source accepts the message from any ContactsViewModel sender.
            MessagingCenter.Subscribe<ContactsViewModel, Models.PropertyContact>(ViewModelLocator.ContactsViewModel, Helpers.Messages.EditContact, (sender, arg) =>
            {
                ID = arg.UUID.Value;
                PropertyId = arg.PropertyUUID;
                Name = arg.Name;
                EmailAddress = arg.EmailAddress;
                PhoneNumber = arg.PhoneNumber;
                Address = arg.Address;
                ReportHeader = arg.ReportHeader;
                // This is the default image. The IsAgent assignments below may replace it, and a
                // stored photo replaces both.
                ContactImageSource = "contacttenantphoto.png";
                var contType = arg.ContactType.ToString();
                // The stored enum name Agent has no entry with that text in ContactTypes, so it is
                // renamed to match 'Additional Agent' at index 0. Any name not in the list makes
                // FindIndex return -1.
                if(contType == "Agent")
                {
                    contType = "Additional Agent";
                    IsAgent = true;
                }
                else
                {
                    IsAgent = false;
                }
                // IsAgent was already set above, so this setter only acts again when the index
                // really changes, for example from the default 1 to 0 or 2.
                ContactTypeSelectedIndex = ContactTypes.FindIndex(a => a == contType);
                // Photo bytes take priority over a stored path. The path is read from disk only
                // when no bytes exist, and a null result keeps the placeholder.
                if (arg.PhotoBinary != null)
                {

                    ContactImageSource = ImageSource.FromStream(() => new System.IO.MemoryStream(arg.PhotoBinary));
                }
                else if(!string.IsNullOrWhiteSpace(arg.PhotoUrl))
                {
                    var src = ImageService.GetFromDisk(arg.PhotoUrl);
                    if(src != null)
                    {
                        ContactImageSource = src;
                    }
                }




                ThisProperty = App.YourProperties.FirstOrDefault(c => c.UUID == arg.PropertyUUID);

                // The address is split at the first comma: '12 High St, Town' gives the title '12
                // High St' and the subheading ' Town' with line breaks removed. Phones get an
                // empty subheading.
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

                PhotoBinary = arg.PhotoBinary;

                // Every field above was set without notification, so each one is announced here
                // for the bindings to refresh.
                SubHeaderTitle = "Edit Contact"; OnPropertyChanged("SubHeaderTitle");
                OnPropertyChanged("ShowSubView");
                OnPropertyChanged("PageTitle");
                OnPropertyChanged("SubHeading");
                OnPropertyChanged("ShowSubHeading");
                OnPropertyChanged("ID");
                OnPropertyChanged("PropertyId");
                OnPropertyChanged("Name");
                OnPropertyChanged("EmailAddress");
                OnPropertyChanged("Address");
                OnPropertyChanged("ReportHeader");
                OnPropertyChanged("PhoneNumber");
                OnPropertyChanged("ContactImageSource");
                OnPropertyChanged("PhotoBinary");
                OnPropertyChanged("ContactTypeSelectedIndex");
                OnPropertyChanged("IsAgent");

            }, null);
        }

        /// <summary>
        /// The checks run email, then phone, then name. The first failure shows a toast and stops
        /// without saving or leaving the page.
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

            // A matching ID means a stored contact is being edited; no match creates a new
            // contact.
            var existingContact = ContRepo.List().FirstOrDefault(c => c.UUID == ID);

            if (existingContact != null)
            {
                existingContact.EmailAddress = EmailAddress;
                existingContact.Name = Name;
                existingContact.PhoneNumber = PhoneNumber;
                // The photo path is cleared so that the saved bytes become the only source on the
                // next load; a photo already uploaded (no bytes here) keeps its path.
                if (PhotoBinary != null) existingContact.PhotoUrl = "";
                existingContact.PhotoBinary = PhotoBinary;
                // The list index becomes the enum value, so ContactTypes must stay in the enum's
                // order.
                existingContact.ContactType = (PropertyContact.ContactTypes)ContactTypeSelectedIndex;
                existingContact.Address = Address;
                existingContact.ReportHeader = ReportHeader;
                ContRepo.InsertOrReplace(existingContact, setAsUpdated: true);
                MessagingCenter.Send(this, Helpers.Messages.ContactSaved, existingContact);
            }
            else
            {
                // A new contact gets a fresh UUID and the Add flag, and its property comes from
                // PropertyId.
                var contact = new Models.PropertyContact()
                {
                    PropertyUUID = PropertyId,
                    Add = true,
                    EmailAddress = EmailAddress,
                    Name = Name,
                    PhoneNumber = PhoneNumber,
                    PhotoBinary = PhotoBinary,
                    UUID = Guid.NewGuid(),
                    Address = Address,
                    ReportHeader = ReportHeader,
                };
                ContRepo.InsertOrReplace(contact, setAsUpdated: true);
                MessagingCenter.Send(this, Helpers.Messages.ContactSaved, contact);
            }

            await Navi.PopPageAsync();
        }

        /// <summary>
        /// Whenever a result comes back, its bytes replace PhotoBinary. The shown image keeps its
        /// current value if the result has no ImgSource, and it is set the same way whatever the
        /// command parameter is.
        /// </summary>
        private async void PhotoClick(object obj)
        {
            var photoResult = await LorreLio.Helpers.ImageHelper.GetPhoto();
            if (photoResult != null)
            {
                PhotoBinary = photoResult.bytes;
                if(obj.ToString()=="Property")
                {
                    ContactImageSource = photoResult?.ImgSource ?? ContactImageSource;
                    OnPropertyChanged("ContactImageSource");
                }
                else
                {
                    ContactImageSource = photoResult?.ImgSource ?? ContactImageSource;
                    OnPropertyChanged("ContactImageSource");
                }

            }
        }


    }
}
