// Stand-in for the Microsoft.AppCenter packages (not served here): crash and analytics reports go to standard error.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// appSecret is ignored and nothing is uploaded, while the App Center SDK uses it to send
        /// reports to the service.
        /// </summary>
        public static void Start(string appSecret, params Type[] services) =>
            Console.Error.WriteLine($"[appcenter] started: {string.Join(", ", services.Select(s => s.Name))}");

        internal static string Describe(IDictionary<string, string> properties) =>
            properties == null ? "" : " {" + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}")) + "}";
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) =>
            Console.Error.WriteLine($"[crashes] {exception}{AppCenter.Describe(properties)}");
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            Console.Error.WriteLine($"[analytics] {name}{AppCenter.Describe(properties)}");
    }
}
