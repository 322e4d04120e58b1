// Stand-in for Xamarin.Essentials (served, but its netstandard build throws off-device): Preferences kept as JSON in
// preferences.json in the app's Personal folder, SecureStorage (the device's keystore; here a file of its own,
// securestorage.json) and Platform.Init.
using System;
using System.Threading.Tasks;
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

    public static class SecureStorage
    {
        const string File = "securestorage.json";

        public static Task<string> GetAsync(string key) => Task.FromResult(AppFolder.TryGet(File, key, out string value) ? value : null);

        public static Task SetAsync(string key, string value)
        {
            AppFolder.Set(File, key, value ?? throw new ArgumentNullException(nameof(value)));
            return Task.CompletedTask;
        }
    }

    public static class Platform
    {
        /// <summary>Nothing to set up: the stand-in's Preferences need no activity.</summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) { }
    }
}
