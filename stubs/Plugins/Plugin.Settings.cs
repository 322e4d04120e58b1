// Stand-in for the Xam.Plugins.Settings package (not served here): values kept as JSON in settings.json in the app's
// Personal folder, so they outlive the process.
using Stubs;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue = default);
        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();

        class FileSettings : ISettings
        {
            const string File = "settings.json";

            public T GetValueOrDefault<T>(string key, T defaultValue = default) =>
                AppFolder.TryGet(File, key, out T value) ? value : defaultValue;

            public bool AddOrUpdateValue<T>(string key, T value)
            {
                AppFolder.Set(File, key, value);
                return true;
            }
        }
    }
}
