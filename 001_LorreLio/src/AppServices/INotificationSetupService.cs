/*
 * Declares a single operation for registering the app to receive notifications.
 */
namespace LorreLio.AppServices
{
    public interface INotificationSetupService
    {
        void RegisterForNotifications();
    }
}
