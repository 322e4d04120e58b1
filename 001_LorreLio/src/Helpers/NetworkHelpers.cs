/*
 * Reports whether Plugin.DeviceInfo sees internet reachability; if not, it shows the offline text
 * as a toast unless that text is null or empty.
 */
using Plugin.DeviceInfo;

namespace LorreLio.Helpers
{
    public class NetworkHelpers
    {
        public static bool IsInternetConnection(string offlineMessage = "You are currently offline.")
        {
            var isInternetConnection = CrossDevice.Network.InternetReachability != Plugin.DeviceInfo.NetworkReachability.NotReachable;

            if (!isInternetConnection && !string.IsNullOrEmpty(offlineMessage))
                App.Dialogs.Toast(offlineMessage);

            return isInternetConnection;
        }
    }
}
