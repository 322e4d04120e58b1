// Stand-in for the Acr.DeviceInfo package's Plugin.DeviceInfo API (not served here): the network is reachable unless
// the device turns it off (it sets CrossDevice.Network.InternetReachability); the device id is made once and kept in
// device-id in the app's Personal folder.
using System;
using System.IO;
using Stubs;

namespace Plugin.DeviceInfo
{
    public enum NetworkReachability { NotReachable, Internet }

    public interface INetwork
    {
        /// <summary>Settable here (not in the real package): the device's network switch.</summary>
        NetworkReachability InternetReachability { get; set; }
    }

    public interface IHardware
    {
        string DeviceId { get; }
    }

    public static class CrossDevice
    {
        public static INetwork Network { get; } = new DeviceNetwork();
        public static IHardware Hardware { get; } = new DeviceHardware();

        class DeviceNetwork : INetwork
        {
            public NetworkReachability InternetReachability { get; set; } = NetworkReachability.Internet;
        }

        class DeviceHardware : IHardware
        {
            public string DeviceId
            {
                get
                {
                    var file = AppFolder.Path("device-id");
                    if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16));
                    return File.ReadAllText(file).Trim();
                }
            }
        }
    }
}
