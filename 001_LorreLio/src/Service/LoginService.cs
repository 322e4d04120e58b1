/*
 * Signs a user in, registers a new account or updates the signed-in user's profile, keeping the
 * token, expiry, username and password in the static Settings and the current user and cached data
 * on App. LoginAsync either reuses a stored unexpired token for the same username or asks the
 * "Token" endpoint for one. If that throws, it falls back to the stored token. With a token it
 * loads local summaries, sends LoginCompletedFastLoad, then fetches shortcuts, summaries and
 * appointments before sending LoginCompleted. RegisterAsync and UpdateUser first upload any
 * locally held profile images, then send the user to the API. RegisterAsync finishes by calling
 * LoginAsync.
 */
using LorreLio.Interfaces;
using System;
using Xamarin.Forms;
using LorreLio.Interfaces.AppServices;
using System.Threading.Tasks;
using LorreLio.Helpers;
using LorreLio.Services;
using Newtonsoft.Json;
using LorreLio.Models;
using System.Linq;

namespace LorreLio.Service
{
    public class LoginService : ILoginService
    {
        IRestService Rest { get; set; }
        IUserService UsrSvc { get; set; }
        ISyncService Sync { get; set; }
        IUserRepository UserRepo { get; set; }
        ISettingsService SettingsSvc { get; set; }
        IAppointmentService AppointmentSvc { get; set; }

        public LoginService(IRestService _rest, IUserService _user, ISyncService _sync, IUserRepository _usrR, ISettingsService _settingsService,
            IAppointmentService _appointmentSvc)
        {
            UserRepo = _usrR;
            Rest = _rest;
            UsrSvc = _user;
            Sync = _sync;
            SettingsSvc = _settingsService;
            AppointmentSvc = _appointmentSvc;
        }

        public async Task<bool> LoginAsync(string user, string pass)
        {
            bool isOffline = false;
            bool HasToken = false;
            bool isNewUser = false;
            // Pre-filled with the stored token and expiry so the reuse branch writes the same
            // values back into Settings; expires_in stays 0.
            AuthResponse response = new AuthResponse() { expires_in = 0, access_token = Settings.Token, expires = Settings.Expires };

            try
            {
                App.User = null;

                // If the username is the same as the stored one and the token is still valid,
                // we don't need to get a new token from the API.
                if (Settings.UserName == user && !string.IsNullOrWhiteSpace(Settings.Token) && !string.IsNullOrEmpty(Settings.Expires)
                    && DateTime.Parse(Settings.Expires) > DateTime.UtcNow)
                {
                    HasToken = true;
                    Settings.Token = response.access_token;
                    Settings.Expires = response.expires;
                    Settings.UserName = user;
                    Settings.Password = pass;
                    // IsDev is set only on this reuse path: true when the username contains
                    // "mailinator.com" and not "agency.example".
                    RestService.IsDev = user.Contains("mailinator.com") && !user.Contains("agency.example");
                }
                else
                {
                    response = await Rest.PostClient<AuthResponse>("Token", string.Format("grant_type=password&username={0}&password={1}",
                        Uri.EscapeDataString(user ?? string.Empty), Uri.EscapeDataString(pass ?? string.Empty)));
                    // An empty access_token leaves HasToken false without throwing, so the method
                    // ends on the no-token branch and returns false.
                    if (!string.IsNullOrEmpty(response.access_token))
                    {
                        //new user, so logout of app
                        if (Settings.UserName != user)
                        {
                            // Settings.UserName still holds the previous name here. A different
                            // name wipes that user's shortcuts, cached properties and local
                            // database before the new credentials are stored.
                            isNewUser = false;
                            await SettingsSvc.ClearLocalShortcuts();
                            App.YourProperties?.Clear();
                            App.PropertySummaries?.Clear();
                            App.Shortcuts = null;
                            App.DBService.DeleteDatabase();
                        }

                        HasToken = true;
                        Settings.Token = response.access_token;
                        Settings.Expires = response.expires;
                        Settings.UserName = user;
                        Settings.Password = pass;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception lands here, whether from the token request, the clearing steps or
                // parsing Settings.Expires, and the rest of the method treats the login as
                // offline.
                isOffline = true;

                // if we have an expired token, but we have the same username as before
                // let's carry on using the app - we might be offline
                bool validToken = (!string.IsNullOrEmpty(Settings.Token) && !string.IsNullOrEmpty(Settings.Expires) &&
                    DateTime.Parse(Settings.Expires) > DateTime.UtcNow &&
                    Settings.UserName == user);

                // The offline fallback needs the same username and a stored expiry still in the
                // future; local shortcuts are then loaded.
                if (validToken)
                {
					await SettingsSvc.GetShortcuts();
                    HasToken = true;
                }
                else
                {
                    HasToken = false;
                }
            }

            // only carry on if we have an access token
            if (HasToken)
            {
                // isNewUser is never set true, so this choice rests on isOffline alone. Local
                // summaries are loaded before LoginCompletedFastLoad so subscribers can show
                // cached data while the three remote fetches run concurrently.
                if (!isOffline && !isNewUser)
                {
                    await Sync.GetSummariesFromLocal();
                    MessagingCenter.Send(this, Messages.LoginCompletedFastLoad, true);
                    Task shortcutcsTask = SettingsSvc.GetRemoteShortcuts();
                    Task propertiesTask = Sync.GetSummariesFromAPI(false);
                    Task appointmentsTask = AppointmentSvc.GetRemoteAppointments();
                    await Task.WhenAll(shortcutcsTask, propertiesTask, appointmentsTask);

                    // MaxProperties is read only after all three fetches complete, and it is
                    // stored on App before LoginCompleted is sent.
                    var maxProperties = (await UsrSvc.HasHitSubscriptionLimitViewModel()).MaxProperties;
                    App.MaxProperties = maxProperties;
                    MessagingCenter.Send(this, Messages.LoginCompleted, isNewUser);
                }
                else
                {
                    // The offline path runs its steps one after another and passes true to
                    // GetSummariesFromAPI, where the online path passes false.
                    await Sync.GetSummariesFromLocal();
                    MessagingCenter.Send(this, Messages.LoginCompletedFastLoad, true);

                    await SettingsSvc.GetShortcuts();
                    await AppointmentSvc.GetRemoteAppointments();
                    await Sync.GetSummariesFromAPI(true);
                    MessagingCenter.Send(this, Messages.LoginCompleted, isNewUser);
                }
            }
            else
            {
                // LoginCompleted is sent on this branch too, so subscribers get it whether or not
                // a token was obtained.
                MessagingCenter.Send(this, Messages.LoginCompleted, isNewUser);
            }

            return HasToken;
        }

        public async Task<bool> RegisterAsync(User user)
        {
            UserResponse response = null;

            // A non-blank stored token means an update of App.User. The user argument is replaced,
            // and only a new account uses it as passed.
            if (!string.IsNullOrWhiteSpace(Settings.Token)) //logged in already, just edit basic details
            {
                //while we're at it, lets do the photo uploads
                if (App.User.PhotoUrl == "UserPhotoImage")
                {
                    var sas = await UsrSvc.GetUploadSAS();
                    var blob = await BlobStorageService.SaveBlockBlob(sas, ImageService.GetBytesFromDisk("UserPhotoImage"));

                    App.User.PhotoUrl = blob.Uri.AbsoluteUri;
                }

                if (App.User.HeaderUrl == "UserHeaderImage")
                {
                    var sas = await UsrSvc.GetUploadSAS();
                    var blob = await BlobStorageService.SaveBlockBlob(sas, ImageService.GetBytesFromDisk("UserHeaderImage"));

                    App.User.HeaderUrl = blob.Uri.AbsoluteUri;
                }

                // Because of this, the later LoginAsync uses App.User's Email and Password rather
                // than the argument's.
                user = App.User;
                response = await Rest.PutClient<UserResponse>("api/user/updatev2", JsonConvert.SerializeObject(user));
            }
            else //user trying to create new account
            {
                response = await Rest.PostClient<UserResponse>("api/user/add", JsonConvert.SerializeObject(user));
            }

            if (response.success)
            {
                // A successful save is followed by a full login, so RegisterAsync returns true
                // only when LoginAsync obtains a token.
                if (await LoginAsync(user.Email, user.Password))
                {
                    return true;
                }
                else
                {
                    await App.Dialogs.AlertAsync($"Can't login with user {user.Email}", $"Error", "OK");
                    return false;
                }
            }
            else
            {
                // Only the first server error is shown; with no error list a generic message is
                // used.
                await App.Dialogs.AlertAsync(response.errors != null ? response.errors.First() : "Not sure what happened there, please try again", $"Oops!", "Ok");
                return false;
            }
        }

        public async Task<bool> UpdateUser(User user)
        {
            UserResponse response = null;

            // Unlike RegisterAsync, this tests only for null, so an empty token still takes the
            // update path. With a null token no request is made and response stays null.
            if (Settings.Token != null) //logged in already, just edit basic details
            {
                //while we're at it, lets do the photo uploads
                if (App.User.PhotoUrl == "UserPhotoImage")
                {
                    var sas = await UsrSvc.GetUploadSAS();
                    var blob = await BlobStorageService.SaveBlockBlob(sas, ImageService.GetBytesFromDisk("UserPhotoImage"));

                    App.User.PhotoUrl = blob.Uri.AbsoluteUri;
                    // The image cache entry is moved from the placeholder key to the uploaded URL.
                    ImageService.UpdateKey("UserPhotoImage", App.User.PhotoUrl);
                }

                if (App.User.HeaderUrl == "UserHeaderImage")
                {
                    var sas = await UsrSvc.GetUploadSAS();
                    var blob = await BlobStorageService.SaveBlockBlob(sas, ImageService.GetBytesFromDisk("UserHeaderImage"));

                    App.User.HeaderUrl = blob.Uri.AbsoluteUri;
                    ImageService.UpdateKey("UserHeaderImage", App.User.HeaderUrl);
                }

                user = App.User;
                response = await Rest.PutClient<UserResponse>("api/user/updatev2", JsonConvert.SerializeObject(user));
            }

            // A null response, from the skipped update path, returns false the same way a failed
            // one does.
            if (response != null && response.success)
            {
                // App.User is replaced by the user the server returns, not by the object that was
                // sent.
                App.User = response.ReturnedUser;
                return true;
            }

            else
            {
                return false;
            }
        }
        }
}
