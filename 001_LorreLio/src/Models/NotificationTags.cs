using System.Collections.Generic;

namespace LorreLio.Models
{
    /// <summary>
    /// Push notification groups of a user and the devices registered for them.
    /// </summary>
    public class NotificationTags
    {
        public List<Tag> Tags { get; set; }
        public List<DeviceInfo> Devices { get; set; }
    }

    public class Tag
    {
        public string tag { get; set; }
    }

    public class DeviceInfo
    {
        public string DeviceId { get; set; }
        public DeviceType DeviceType { get; set; }
        public string Token { get; set; }
    }
}
