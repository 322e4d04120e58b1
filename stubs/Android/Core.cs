// Stand-in for the Android host (Mono.Android): Java.Lang.Object, Context, Intent, Bundle, Activity and permissions,
// as plain headless classes. Not the real thing: the "host hooks" below let a host program play the OS.
using System;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// Never set in this stub, so it stays IntPtr.Zero; in Xamarin.Android it is the JNI
        /// reference to the Java peer, which Dispose releases, while Dispose here does nothing.
        /// </summary>
        public IntPtr Handle { get; protected set; }
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
    }
}

namespace Java.IO { public class FileDescriptor : Java.Lang.Object { } }
namespace Java.Net { public class URL : Java.Lang.Object { } }

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
        }
    }

    public static class Resource
    {
        public static class Id { public const int Content = 16908290; }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
    [Flags] public enum ConfigChanges { Orientation = 128, KeyboardHidden = 32, ScreenSize = 1024 }
}

namespace Android.OS
{
    public class BaseBundle : Java.Lang.Object
    {
        /// <summary>
        /// Holds only strings, in memory; Android's Bundle holds many value types and can be
        /// parcelled.
        /// </summary>
        readonly System.Collections.Generic.Dictionary<string, string> _strings = new System.Collections.Generic.Dictionary<string, string>();
        public void PutString(string key, string value) => _strings[key] = value;
        public string GetString(string key) => _strings.TryGetValue(key, out var v) ? v : null;
    }
    public sealed class Bundle : BaseBundle { }
    public sealed class PersistableBundle : BaseBundle { }
}

namespace Android.Content
{
    /// <summary>Not Android: what the OS does. A host program sets these to play the OS; defaults run in-process.</summary>
    public static class HostHooks
    {
        /// <summary>Context.StartActivity(Intent) calls this; default: <see cref="Launch"/>.</summary>
        public static Action<Context, Intent> StartActivity = Launch;
        /// <summary>ContextCompat.CheckSelfPermission calls this; default: Granted.</summary>
        public static Func<Context, string, Permission> CheckSelfPermission = (c, p) => Permission.Granted;
        /// <summary>ActivityCompat.RequestPermissions calls this; default: answers through OnRequestPermissionsResult with what CheckSelfPermission says.</summary>
        public static Action<Android.App.Activity, string[], int> RequestPermissions = (a, p, code) =>
            Post(() => a.OnRequestPermissionsResult(code, p, p.Select(x => CheckSelfPermission(a, x)).ToArray()));
        /// <summary>The activity on top (last one resumed and not destroyed).</summary>
        public static Android.App.Activity Current { get; internal set; }

        /// <summary>As Android does on startActivity: on the UI thread, create the activity named by the intent and
        /// run OnCreate/OnStart/OnResume; the caller then stops, and is finished if its [Activity] says NoHistory.</summary>
        public static void Launch(Context from, Intent intent) => Post(() =>
        {
            var activity = (Android.App.Activity)Activator.CreateInstance(intent.ComponentType, true);
            activity.Intent = intent;
            var caller = from as Android.App.Activity;
            caller?.HostPause();
            activity.HostCreate(null);
            activity.HostStart();
            activity.HostResume();
            if (caller == null) return;
            caller.HostStop();
            var attr = (Android.App.ActivityAttribute)Attribute.GetCustomAttribute(caller.GetType(), typeof(Android.App.ActivityAttribute));
            if (attr != null && attr.NoHistory) caller.HostDestroy();
        });

        static void Post(Action action)
        {
            var sc = SynchronizationContext.Current;
            // Without a SynchronizationContext the action runs at once inside the caller's call,
            // where Android would queue it on the main looper.
            if (sc == null) action(); else sc.Post(_ => action(), null);
        }
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string PowerService = "power";
        public virtual Res.Resources Resources { get; } = new Res.Resources();
        public virtual Res.AssetManager Assets { get; } = new Res.AssetManager();
        /// <summary>
        /// Only the power service exists here, and every other name gives null, where Android
        /// returns a service for each known name.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) =>
            name == PowerService ? new PowerManager() : null;
        public virtual void StartActivity(Intent intent) => HostHooks.StartActivity(this, intent);
    }

    public class ContextWrapper : Context { }

    public class Intent : Java.Lang.Object
    {
        public Intent() { }
        public Intent(Context packageContext, Type type) { PackageContext = packageContext; ComponentType = type; }
        public Context PackageContext { get; }
        /// <summary>The activity class this intent names (Android: its component).</summary>
        public Type ComponentType { get; }
        /// <summary>
        /// Never null in this stub, unlike Android, whose Extras is null until an extra is added.
        /// </summary>
        public Android.OS.Bundle Extras { get; } = new Android.OS.Bundle();
        public Intent PutExtra(string name, string value) { Extras.PutString(name, value); return this; }
        public string GetStringExtra(string name) => Extras.GetString(name);
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public Android.Views.SoftInput WindowSoftInputMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Android.Views.ContextThemeWrapper
    {
        public Intent Intent { get; set; }
        public Android.Views.Window Window { get; } = new Android.Views.Window();
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }

        /// <summary>
        /// Empty bodies, with no check that an override calls the base, which Android enforces by
        /// throwing SuperNotCalledException.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState) => OnCreate(savedInstanceState);
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }
        /// <summary>
        /// Only sets the flag; Android's finish() goes on to pause, stop and destroy the activity.
        /// </summary>
        public virtual void Finish() => IsFinishing = true;
        /// <summary>
        /// Looks up no view hierarchy: only the content id gives a view, any other id gives null.
        /// </summary>
        public virtual Android.Views.View FindViewById(int id) =>
            id == Android.Resource.Id.Content ? _content ??= new Android.Widget.FrameLayout(this) : null;
        Android.Views.View _content;

        // Host hooks (not Android): the host calls these where the OS would drive the lifecycle.
        public void HostCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void HostStart() => OnStart();
        public void HostRestart() => OnRestart();
        public void HostResume() { OnResume(); HostHooks.Current = this; }
        public void HostPause() => OnPause();
        public void HostStop() => OnStop();
        public void HostBackPressed() => OnBackPressed();
        public void HostDestroy() { IsDestroyed = true; OnDestroy(); if (HostHooks.Current == this) HostHooks.Current = null; }
    }
}
