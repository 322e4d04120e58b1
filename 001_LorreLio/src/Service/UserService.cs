/*
 * Wraps REST calls to user and property endpoints and returns either the deserialized result or
 * the server's success flag. GetUserViewModel can also store the fetched user through UserRepo.
 * AddInventoryItems gathers locally added inventory items into the static
 * App.CustomInventoryAwaitingSync, posts them as JSON, and clears their Add flag only when the
 * server reports success. ApplyNotificationGroups touches only the in-memory App.User: it adds
 * default tags and registers or refreshes this device's token, then reports whether it changed
 * anything.
 */
using System;
using System.Collections.Generic;
using LorreLio.Interfaces.AppServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using LorreLio.Models;
using Newtonsoft.Json;
using LorreLio.ViewModels.SettingsModels;
using LorreLio.ViewModels;
using System.Linq;
using LorreLio.Interfaces;

namespace LorreLio.Service
{
    public class UserService : IUserService
    {
        IRestService Rest { get; set; }
        public IUserRepository UserRepo { get; private set; }
        public IPropertyInventoryRepository Inventory { get; private set; }

        public UserService(IRestService _rest,
            IPropertyInventoryRepository _propertyInventoryRepository, IUserRepository _usrR)
        {
            Rest = _rest;
            UserRepo = _usrR;
            Inventory = _propertyInventoryRepository;
        }

        public async Task<string> GetUploadSAS()
        {
            var sas = await Rest.GetClient<string>("api/user/GetUploadSAS");
            return sas;
        }

        /// <summary>
        /// When save is true the fetched user goes through UserRepo.InsertOrReplace before it is
        /// returned; otherwise nothing is stored locally.
        /// </summary>
        public async Task<User> GetUserViewModel(bool save = false)
        {
            var model = await Rest.GetClient<User>("api/user/getv2");
            if (save)
            {
                UserRepo.InsertOrReplace(model, true);
            }
            return model;
        }

        public async Task<User> GetUserSummaryViewModel()
        {
            var model = await Rest.GetClient<User>("api/user/getsummaryv2");
            return model;
        }

        public async Task<SubscriptionResponse> HasHitSubscriptionLimitViewModel()
        {
            var hitLimit = await Rest.GetClient<SubscriptionResponse>("api/user/CheckSubscriptionLimitReached");
            return hitLimit;
        }

        public async Task<bool> ForgotPassword(string email)
        {
            // Wrapping the email in double quotes makes the request body a JSON string literal
            // rather than a bare value.
            var result = await Rest.PostClient<UserResponse>("api/user/forgotpassword", "\"" + email + "\"");
            return result.success;
        }

        public async Task<bool> AddInventoryItems()
        {
            // Re-reads the whole inventory on each call and replaces the shared App list with
            // every item whose Add flag is set; an empty list returns true without sending a
            // request.
            App.CustomInventoryAwaitingSync = Inventory.List().Where(i => i.Add).ToList();
            if (App.CustomInventoryAwaitingSync == null || !App.CustomInventoryAwaitingSync.Any())
                return true;
            var customItemsJson = JsonConvert.SerializeObject(App.CustomInventoryAwaitingSync);
            var response = await Rest.PostClient<PropertyResponse>("api/property/addinventoryitems", customItemsJson);

            if (response.Success)
            {
                foreach (var item in App.CustomInventoryAwaitingSync)
                {
                    item.Add = false;
                    // Clearing Add and saving each item keeps it out of the next batch; after a
                    // failed post the flags stay set, so the same items are sent again next time.
                    Inventory.Update(item, true);
                }
            }
            return response.Success;
        }
        /// <summary>
        /// Returns true only when App.User's tags or device list changed; with no user it does
        /// nothing and returns false, and it makes no network call.
        /// </summary>
        public bool ApplyNotificationGroups(string token)
        {
            var result = false;

            string platform = Device.OnPlatform(iOS: "iosuser", Android: "droiduser", WinPhone: "winuser");
            if (App.User != null)
            {
                // Default tags are created only when none exist (appuser, the platform tag and the
                // user's email), and this also resets Devices to an empty list.
                if (App.User.NotificationTags == null || App.User.NotificationTags.Tags == null ||
                    App.User.NotificationTags.Tags.Count == 0)
                {
                    App.User.NotificationTags = new NotificationTags()
                    {
                        Tags = new List<Tag>()
                        {
                            new Tag() {tag = "appuser"},
                            new Tag() {tag = platform},
                            new Tag() {tag = App.User.Email}
                        },
                        Devices = new List<DeviceInfo>()
                    };
                    result = true;
                }
            }

            if (App.User != null && App.User.NotificationTags != null && App.User.NotificationTags.Devices != null)
            {
                // Devices are matched by App.DeviceId: an unknown ID adds an entry, a known ID
                // with a different token updates it, and a matching token leaves result unchanged.
                var existingDevice = App.User.NotificationTags.Devices.Where(d => d.DeviceId == App.DeviceId).FirstOrDefault();
                if (existingDevice == null)
                {
                    // DeviceType is Apple only for the iosuser tag; the Android and WinPhone tags
                    // both map to Android.
                    App.User.NotificationTags.Devices.Add(new DeviceInfo()
                    {
                        DeviceId = App.DeviceId,
                        DeviceType = platform == "iosuser" ? DeviceType.Apple : DeviceType.Android,
                        Token = token
                    });
                    result = true;
                }
                else if (existingDevice.Token != token)
                {
                    existingDevice.Token = token;
                    result = true;
                }
            }

            return result;
        }

        public async Task<bool> UpdateStatus(Status status)
        {
            var model = JsonConvert.SerializeObject(status);
            // Serializes the status to JSON, sends it with PUT and returns only the server's
            // success flag; UpdateSettings follows the same pattern.
            var result = await Rest.PutClient<UserResponse>("api/user/updatestatus", model);

            return result.success;
        }

        public async Task<bool> UpdateSettings(SettingsAPIModel settings)
        {
            var model = JsonConvert.SerializeObject(settings);
            var result = await Rest.PutClient<UserResponse>("api/user/updatesettings", model);

            return result.success;
        }
    }
}
