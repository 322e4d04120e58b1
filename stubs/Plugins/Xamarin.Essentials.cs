// Stand-in for Xamarin.Essentials (served, but its netstandard build throws off-device): Preferences kept as JSON in
// preferences.json in the app's Personal folder, and Platform.Init.
using Stubs;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        const string File = "preferences.json";

        public static string Get(string key, string defaultValue) => AppFolder.TryGet(File, key, out string value) ? value : defaultValue;

        /// <summary>A null value removes the key.</summary>
        public static void Set(string key, string value) => AppFolder.Set(File, key, value);

        public static bool ContainsKey(string key) => AppFolder.TryGet(File, key, out string _);

        public static void Remove(string key) => AppFolder.Set(File, key, null);
    }

    public static class Platform
    {
        /// <summary>Nothing to set up: the stand-in's Preferences need no activity.</summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) { }
    }
}
