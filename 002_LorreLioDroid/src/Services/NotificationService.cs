/*
 * Implements the Android notification setup contract; registering performs no work.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Xamarin.Forms;
using LorreLio.AppServices;

namespace LorreLio.Droid.Services
{
    public class NotificationService : INotificationSetupService
    {
        public void RegisterForNotifications()
        {
        }
    }
}
