// Stand-in for the Plugin.Permissions package (not served here): the Android-side member MainActivity forwards
// permission results to.
using Android.Content.PM;

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        /// <summary>Completes the permission requests made through this plugin; the app makes none, so none are pending.</summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}
