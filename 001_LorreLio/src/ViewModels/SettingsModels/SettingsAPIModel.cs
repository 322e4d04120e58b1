/*
 * Carries two on/off settings: automatic Wi-Fi and shortcut use.
 */
namespace LorreLio.ViewModels.SettingsModels
{
    public class SettingsAPIModel
    {
        public bool WifiAutomatically { get; set; }

        public bool UseShortCuts { get; set; }
    }
}
