/*
 * Declares user-account operations: loading the user (with save off by default), password reset,
 * notification groups, status and settings updates, inventory items, an upload SAS string and a
 * subscription-limit check. ApplyNotificationGroups is the only synchronous call.
 */
using LorreLio.Models;
using System.Threading.Tasks;
using System.Net.Http;
using LorreLio.Helpers;
using LorreLio.ViewModels.SettingsModels;
using Xamarin.Essentials;
using LorreLio.ViewModels;

namespace LorreLio.Interfaces.AppServices
{
    public interface IUserService
    {
        Task<User> GetUserViewModel(bool save = false);

        Task<User> GetUserSummaryViewModel();

        Task<bool> ForgotPassword(string email);

        bool ApplyNotificationGroups(string token);

        Task<bool> UpdateStatus(Status status);
        Task<bool> AddInventoryItems();

        Task<bool> UpdateSettings(SettingsAPIModel settings);
        Task<string> GetUploadSAS();

        Task<SubscriptionResponse> HasHitSubscriptionLimitViewModel(); 
    }
}
