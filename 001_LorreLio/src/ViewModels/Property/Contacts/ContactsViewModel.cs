/*
 * Shows the live contacts of the property held in ThisProperty. ViewPropertyViewModel supplies
 * that property through SubNavTabClicked, and the add and edit view models report saved contacts
 * through ContactSaved. Every one of these paths ends in GetData, which rebuilds Contacts from the
 * property's own list. Add and Edit push the matching page and then send it either the property
 * UUID or the chosen contact.
 */
using LorreLio.Helpers;
using LorreLio.Interfaces;
using LorreLio.Interfaces.AppServices;
using LorreLio.Models;
using Plugin.InputKit.Shared.Controls;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorreLio.ViewModels.Property.Contacts
{
    public class ContactsViewModel : BaseViewModel, IViewModel
    {
        public ICommand SubHeaderSaveCommand
        {
            get
            {
                return new Command(Add);
            }
        }

        public ICommand DeleteContactCommand
        {
            get
            {
                return new Command(DeleteContact);
            }
        }

        /// <summary>
        /// IsRefreshing is set and cleared around a synchronous GetData call, so both notifications
        /// fire within the same call.
        /// </summary>
        public ICommand RefreshCommand => new Command(Refresh);

        public bool IsRefreshing { get; set; }

        private void Refresh(object obj)
        {
            IsRefreshing = true;
            OnPropertyChanged(nameof(IsRefreshing));

            GetData();

            IsRefreshing = false;
            OnPropertyChanged(nameof(IsRefreshing));
        }

        public ICommand GoToContactCommand
        {
            get
            {
                // Only a PropertyContact parameter opens the edit page; any other parameter,
                // including null, is ignored.
                return new Command((parameter) =>
                {
                    if(parameter is PropertyContact pContact)
                    {
                        Edit(pContact);
                    }
                });
            }
        }

        private IPropertyService Prop { get; set; }

        private IContactRepository ContRepo { get; set; }

        public ObservableCollection<PropertyContact> Contacts { get; set; }

        public ContactsViewModel(IAppNavigation _app, IPageFactory _page, IPropertyService _prop, IContactRepository _contSvc)
        {
            Navi = _app;
            PageFac = _page;
            Prop = _prop;
            ContRepo = _contSvc;
            SaveSubHeaderButtonVisible = true;
            SubHeaderTitle = "Contacts";
            SubHeaderSaveText = "ADD";
            SaveButtonVisible = false;

            RegisterMessaging();
        }

        public void RegisterMessaging()
        {
            MessagingCenter.Subscribe<ViewPropertyViewModel, LorreLio.Models.Property>(this, LorreLio.Helpers.Messages.SubNavTabClicked, (sender, arg) =>
            {
                ThisProperty = arg;

                GetData();
            });

            MessagingCenter.Subscribe<AddContactViewModel, PropertyContact>(this, LorreLio.Helpers.Messages.ContactSaved, (sender, arg) =>
            {
                // A saved contact is added only when its PropertyUUID matches the property on
                // screen, so contacts saved for other properties do not appear in this view.
                if (ThisProperty != null)
                {
                    if (ThisProperty.UUID == arg.PropertyUUID)
                    {
                        ThisProperty.Contacts.Add(arg);
                        GetData();
                    }
                }
            });

            MessagingCenter.Subscribe<EditContactViewModel, PropertyContact>(this, LorreLio.Helpers.Messages.ContactSaved, (sender, arg) =>
            {
                // Unlike the add handler this has no null check and throws if ThisProperty is
                // unset.
                foreach(var item in ThisProperty.Contacts)
                {
                    // Matching is by UUID, and the fields are copied onto the existing object so
                    // the property's list keeps the same instances. Copying Archived lets GetData
                    // hide a contact that was archived in the edit form.
                    if(item.UUID == arg.UUID)
                    {
                        item.EmailAddress = arg.EmailAddress;
                        item.Name = arg.Name;
                        item.PhoneNumber = arg.PhoneNumber;
                        item.ContactType = arg.ContactType;
                        item.PhotoBinary = arg.PhotoBinary;
                        item.Archived = arg.Archived;
                        item.Address = arg.Address;
                        item.ReportHeader = arg.ReportHeader;
                    }
                }
                GetData();
            });
        }

        private void GetData()
        {
            // This requires ThisProperty to be set. Each call builds a new collection from
            // contacts that are neither archived nor marked Delete, and the binding picks it up
            // from the notification below.
            this.Contacts = new ObservableCollection<PropertyContact>(ThisProperty.Contacts.Where(c => !c.Archived && !c.Delete).ToList());

            OnPropertyChanged(nameof(Contacts));
            OnPropertyChanged(nameof(ThisProperty));
        }

        private async void Add(object obj)
        {
            await Navi.PushPage(PageFac.GetPage(Pages.AddContact));
            // The message is sent after the push. AddContactViewModel handles it in
            // SetupAddContact and resets its form for this property.
            MessagingCenter.Send(this, Messages.AddContact, ThisProperty.UUID);
        }

        private async void Edit(PropertyContact obj)
        {
            await Navi.PushPage(PageFac.GetPage(Pages.EditContact));
            // Hands the chosen contact to the edit page's view model after that page is pushed.
            MessagingCenter.Send(this, Messages.EditContact, obj);
        }

        private void DeleteContact(object obj)
        {

        }

        /// <summary>
        /// Copies the stream into memory in 16 KB chunks until Read returns 0; a 40 KB stream, for
        /// example, is read as 16, 16 and 8 KB. The input stream is not disposed here.
        /// </summary>
        public byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
