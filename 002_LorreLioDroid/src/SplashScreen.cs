/*
 * Shows a splash theme as the launcher activity. Each time it starts, it builds the intent for
 * MainActivity on a background task, then starts MainActivity from a continuation on the UI
 * thread.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;

namespace LorreLio.Droid
{
    /// <summary>
    /// NoHistory keeps the splash out of the back stack, so pressing back from MainActivity does
    /// not return here.
    /// </summary>
    [Activity(Label = "LorreLio", MainLauncher = true, Theme = "@style/Theme.Splash", NoHistory = true,
        WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustResize, ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.ScreenSize)]
    public class SplashScreen : Activity
    {
        static readonly string TAG = "X:" + typeof(SplashScreen).Name;

        public override void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            base.OnCreate(savedInstanceState, persistentState);
            Log.Debug(TAG, "SplashActivity.OnCreate");
        }

        Intent mainIntent;
        /// <summary>
        /// OnStart runs each time the activity becomes visible, so every run schedules a new task
        /// and a new launch.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            // Create a new Task to do our work.
            var task = new Task(() =>
            {
                Log.Debug(TAG, "Performing some startup work that takes a bit of time.");

                mainIntent = new Intent(this, typeof(MainActivity));

                Log.Debug(TAG, "Working in the background - important stuff.");
            });

            // Execute the work and start MainActivity when done.
            task.ContinueWith(_ =>
            {
                Log.Debug(TAG, "Work is finished - start Activity1.");
                // The continuation runs only after the task finishes, so mainIntent is already
                // set. The synchronization context captured in OnStart puts StartActivity on the
                // UI thread.
                StartActivity(mainIntent);
            }, TaskScheduler.FromCurrentSynchronizationContext());

            // Start our task.
            task.Start();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }
    }
}
