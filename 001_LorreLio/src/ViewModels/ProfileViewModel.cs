/*
 * Backs the profile page: it shows the signed-in user's details, photo and report settings, lets
 * the user take a new photo, and saves edits to the server and then to local storage. The
 * constructor and three messenger subscriptions all call GetData, which copies App.User into the
 * bindable properties and then loads images from disk through SetImageFileInBackground. The
 * properties are plain auto-properties, so bindings only see new values through the explicit
 * OnPropertyChanged calls. btnSaveClick goes the other way: it copies the properties back into
 * App.User, sends it through the login service and, only if that succeeds, stores it locally.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using LorreLio.Interfaces;
using System.Threading.Tasks;
using LorreLio.Helpers;
using LorreLio.Interfaces.AppServices;
using LorreLio.Service;
using LorreLio.Models;
using LorreLio.Views;

namespace LorreLio.ViewModels
{
    public class ProfileViewModel : BaseViewModel, IViewModel
    {
        /// <summary>
        /// Expression-bodied, so each read of the property builds a new Command around the same
        /// handler.
        /// </summary>
        public ICommand SaveCommand => new Command(btnSaveClick);
        public ICommand btnTakePhoto_ClickedCommand => new Command(btnTakePhoto_Clicked);
        private ISyncService Sync { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string MobileNumber { get; set; }

        public ImageSource UserImageSource { get; set; }
        public ImageSource HeaderImageSource { get; set; }

        public string PhotoText { get; set; }

        /// <summary>
        /// Shows an empty string while no user is signed in; otherwise the IsAgent flag picks
        /// between the two role labels.
        /// </summary>
        public string UserType
        {
            get
            {
                if (App.User == null)
                    return "";
                return App.User.IsAgent ? "Agent" : "Landlord";

            }
        }

        /// <summary>
        /// False while no user is signed in, so the first-name field stays hidden until a user is
        /// loaded.
        /// </summary>
        public bool ShowFirstName
        {
            get
            {
                if (App.User == null)
                    return false;
                return App.User.IsAgent;
            }
        }

        /// <summary>
        /// Editable sections with their own content and image; GetData fills Content and the header
        /// image, and btnSaveClick reads Content back.
        /// </summary>
        public AccordianModel ReportHeader { get; set; }
        public AccordianModel Disclaimer { get; set; }
        public IUserService UsrSvc { get; set; }
        public IUserRepository UsrRep { get; set; }
        public ILoginService LogSvc { get; set; }

        public ProfileViewModel(IAppNavigation _navi, IPageFactory _page, IUserService _user, ILoginService _log, IUserRepository _iuserRep, ISyncService sync)
        {
            this.Navi = _navi;
            this.PageFac = _page;
            this.UsrSvc = _user;
            this.LogSvc = _log;
            this.UsrRep = _iuserRep;
            this.Sync = sync;
            // Defaults for the state before any user is loaded; GetData replaces the text and
            // image once App.User is set.
            PhotoText = "Add Photo";
            if (App.User != null)
            {
                // The label depends on whether the user is an agent; GetData sets it again for the
                // user it loads.
                AgencyName = App.User.IsAgent ? "Agency Name" : "Full Name";
            }
            UserImageSource = ImageSource.FromFile("unknown.png");
            RegisterMessaging();
            this.BackButtonVisible = false;
            this.MenuButtonVisible = true;
            this.SaveButtonVisible = true;
            this.PageTitle = "Your Profile";
            ReportHeader = new AccordianModel();
            ReportHeader.HasUpload = true;
            ReportHeader.HasCheckbox = false;
            ReportHeader.Header = "Report Header";
            ReportHeader.ContentPlaceholder = "Enter company address for report header";
            Disclaimer = new AccordianModel();
            Disclaimer.HasUpload = false;
            Disclaimer.HasCheckbox = true;
            Disclaimer.Header = "Disclaimer";
            Disclaimer.CheckBoxDescription = "Please insert your company disclaimer for reports (leaving this blank will default to a standardised disclaimer)";
            // AgencyName may have been set above, so bindings are told about it even when no user
            // exists yet.
            OnPropertyChanged(nameof(AgencyName));
            if(App.User != null)
            {
                // Started without awaiting, so the constructor returns before the data and images
                // arrive; localOnly is true here.
                _ = GetData(true);
            }
        }

        /// <summary>
        /// The home page and login view model ask for a local-only reload. A completed login passes
        /// its own flag through as localOnly.
        /// </summary>
        public void RegisterMessaging()
        {
            MessagingCenter.Subscribe<HomePage, bool>(this, Messages.MenuItemChangedProfilePage, async (sends, arg) =>
            {
                await GetData(true);
            });
            MessagingCenter.Subscribe<LoginViewModel, bool>(this, Messages.MenuItemChangedProfilePage, async (sends, arg) =>
            {
                await GetData(true);
            });

            MessagingCenter.Subscribe<LoginService, bool>(this, Messages.LoginCompleted, async (sends, arg) =>
            {
                await GetData(arg);
            });
        }

        /// <summary>
        /// The second check is a separate if and not an else, so a user who is set once the sync
        /// call returns is loaded in the same pass.
        /// </summary>
        public async Task GetData(bool localOnly = true)
        {
            if (App.User == null)
            {
                await Sync.GetSummariesFromAPI(localOnly);
            }
            if (App.User != null)
            {
                // The first-name field shows the user's own first name, which save writes back;
                // a group name is not the user's to edit here.
                FirstName = App.User.FirstName;
                LastName = App.User.LastName;
                Email = App.User.Email;
                MobileNumber = App.User.MobileNumber;
                ReportHeader.Content = App.User.HeaderText;
                Disclaimer.Content = App.User.Disclaimer;
                PhotoText = "Add Photo";
                // Awaited before the notifications below, so the photo text and image are final
                // when bindings read them.
                await SetImageFileInBackground();
                SubHeaderTitle = "Edit User Information";
                AgencyName = App.User.IsAgent ? "Agency Name" : "Full Name";
                OnPropertyChanged(nameof(AgencyName));
                OnPropertyChanged(nameof(UserType));
                OnPropertyChanged(nameof(ShowFirstName));
                OnPropertyChanged(nameof(SubHeaderTitle));
                OnPropertyChanged(nameof(ShowSubView));
                OnPropertyChanged(nameof(FirstName));
                OnPropertyChanged(nameof(LastName));
                OnPropertyChanged(nameof(Email));
                OnPropertyChanged(nameof(MobileNumber));
                OnPropertyChanged(nameof(UserImageSource));
                OnPropertyChanged(nameof(ReportHeader));
                OnPropertyChanged(nameof(Disclaimer));
                OnPropertyChanged(nameof(PhotoText));

                // Content was set directly on the section models, so each model is asked to raise
                // its own notifications as well.
                ReportHeader.PropertiesChanged();
                Disclaimer.PropertiesChanged();

            }
            return;
        }

        /// <summary>
        /// Disk reads run on the UI thread. The profile photo loads first, then the header image.
        /// A missing or blank URL falls back to the placeholder photo, and the header image is left
        /// unchanged.
        /// </summary>
        private async Task SetImageFileInBackground()
        {
            if(!string.IsNullOrWhiteSpace(App.User?.PhotoUrl))
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    try
                    {
                        // App.User is read again inside the delegate, after the check above has
                        // already passed.
                        var img = ImageService.GetFromDisk(App.User.PhotoUrl);
                        if (img != null)
                        {
                            // This assignment and its notifications happen on the UI thread.
                            UserImageSource = img;
                            PhotoText = "Update Photo";
                            OnPropertyChanged(nameof(UserImageSource));
                            OnPropertyChanged(nameof(PhotoText));
                        }
                        else
                        {
                            // A stored name whose image can't be read gets the placeholder, but
                            // the text still offers an update because a name is on record.
                            UserImageSource = ImageSource.FromFile("unknown.png");
                            PhotoText = "Update Photo";
                        }
                    }
                    catch (Exception ex)
                    {
                        App.Dialogs.Alert("Error loading profile image", "Error", "OK");
                    }
                });
            }
            else
            {
                UserImageSource = ImageSource.FromFile("unknown.png");
                PhotoText = "Update Photo";
            }
            // Runs after the profile photo has finished loading, whether or not a photo was found.
            if (!string.IsNullOrWhiteSpace(App.User?.HeaderUrl))
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    try
                    {
                        var img = ImageService.GetFromDisk(App.User.HeaderUrl);
                        if (img != null)
                        {
                            ReportHeader.UploadedImage = img;
                            OnPropertyChanged(nameof(ReportHeader));
                            OnPropertyChanged(nameof(ReportHeader.UploadedImage));
                        }
                    }
                    catch (Exception ex)
                    {
                        App.Dialogs.Alert("Error loading header image", "Error", "OK");
                    }
                });
            }
            return;
        }

        /// <summary>
        /// Does the same work as the photo part of SetImageFileInBackground, but on the calling
        /// thread and without checking App.User or PhotoUrl first.
        /// </summary>
        private void LoadProfileImage()
        {
            try
            {
                var img = ImageService.GetFromDisk(App.User.PhotoUrl);
                if (img != null)
                {
                    UserImageSource = img;
                    PhotoText = "Update Photo";
                    OnPropertyChanged(nameof(UserImageSource));
                    OnPropertyChanged(nameof(PhotoText));
                }
                else
                {
                    UserImageSource = ImageSource.FromFile("unknown.png");
                    PhotoText = "Update Photo";
                }
            }
            catch (Exception ex)
            {
                App.Dialogs.Alert("Error loading profile image", "Error", "OK");
            }
        }

        /// <summary>
        /// Header counterpart of LoadProfileImage: a null image leaves the current header image in
        /// place and raises no notification.
        /// </summary>
        private void LoadHeaderImage()
        {
            try
            {
                var img = ImageService.GetFromDisk(App.User.HeaderUrl);
                if (img != null)
                {
                    ReportHeader.UploadedImage = img;
                    OnPropertyChanged(nameof(ReportHeader));
                    OnPropertyChanged(nameof(ReportHeader.UploadedImage));
                }
            }
            catch (Exception ex)
            {
                App.Dialogs.Alert("Error loading header image", "Error", "OK");
            }
        }

        private async void btnTakePhoto_Clicked()
        {
            // If another tap already holds the lock, this tap does nothing.
            if (this.AcquireTapLock())
            {
                try
                {
                var res = await ImageHelper.GetPhoto(true);
                // A cancelled pick or a result without bytes leaves the photo and App.User
                // unchanged.
                if(res?.bytes != null)
                {
                    if (!string.IsNullOrWhiteSpace(App.User.PhotoUrl))
                    {
                        // The old file is removed before the new one is written. If the old name
                        // was already "UserPhotoImage", the file is deleted and then written again
                        // under the same name.
                        ImageService.RemoveFromDisk(App.User.PhotoUrl);
                    }
                    try
                    {
                        ImageService.SaveToDisk("UserPhotoImage", res.bytes);
                        // Only App.User changes here. It is sent to the server and stored locally
                        // when btnSaveClick runs.
                        App.User.PhotoUrl = "UserPhotoImage";
                        // If the result has bytes but no image source, the old image stays on
                        // screen even though the file on disk has been replaced.
                        UserImageSource = res?.ImgSource ?? UserImageSource;
                        PhotoText = "Update Photo";
                        OnPropertyChanged(nameof(UserImageSource));
                        OnPropertyChanged(nameof(PhotoText));
                    }
                    catch(Exception ex)
                    {
                        App.Dialogs.Alert("Error loading profile image", "LorreLio", "OK");
                    }                                        
                }
                }
                finally
                {
                    // Only the tap that took the lock releases it, whatever happened.
                    this.ReleaseTapLock();
                }
            }
        }

        private async void btnSaveClick()
        {                
            // App.User is updated before the connection check, so the edits stay in memory even
            // when the save fails or the device is offline.
            App.Dialogs.ShowLoading("Saving...");
                App.User.FirstName = FirstName;
            App.User.LastName = LastName;
            App.User.Email = Email;
            App.User.MobileNumber = MobileNumber;
            App.User.Disclaimer = Disclaimer.Content;
            App.User.HeaderText = ReportHeader.Content;
            var userUpdated = false;
            // With no connection, userUpdated stays false and the same error toast is shown as for
            // a failed server update.
            if (NetworkHelpers.IsInternetConnection("You are currently offline."))
            {
                userUpdated = await LogSvc.UpdateUser(App.User);
            }
            if (!userUpdated)
            {                
                App.Dialogs.HideLoading();
                App.Dialogs.Toast("There was an error while saving your profile, please try again.");
            }
            else
            {
                // The local copy is written only after the server has accepted the update.
                UsrRep.InsertOrReplace(App.User, true);
                //fire off loading of image without waiting for it to load
                SetImageFileInBackground();

                App.Dialogs.HideLoading();
                App.Dialogs.Toast("Profile saved");
            }            
        }
    }
}
