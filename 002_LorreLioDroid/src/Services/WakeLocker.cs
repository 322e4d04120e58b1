using Android.Content;
using Android.OS;

namespace LorreLio.Droid.Services
{
    ///<summary>
    /// This is a wake lock that will turn on the screen of the device in
    /// order to show the notification in case the device is locked in background. 
    ///</summary>
    public abstract class WakeLocker
    {
        // Hold fixed reference to wake lock object
        private static PowerManager.WakeLock wakeLock;

        ///<summary>
        /// Acquires the wake lock
        ///</summary>
        public static void Acquire(Context context) 
        {
            // Release current wake locks
            if(wakeLock != null)
                wakeLock.Release(); 
        
            // Power manager is used to manage the power states of the device
            PowerManager powerManager = (PowerManager) context.GetSystemService(Context.PowerService);

            // Creates a new wake lock instance. A wake lock allows us to keep the device awake,
            // selected in this case to use a full level wake lock in stead of partial wake locks
            // The full wake lock guarantees the higher wake up level of the device
            // For reference please see http://developer.android.com/reference/android/os/PowerManager.html
            wakeLock = powerManager.NewWakeLock(WakeLockFlags.Full 
                                                | WakeLockFlags.AcquireCausesWakeup
                                                | WakeLockFlags.OnAfterRelease, "WakeLock");
        
            // Acquires the wake lock
            wakeLock.Acquire();
        }

        ///<summary>
        /// Releases the wake lock
        ///</summary>
        public static void Release()
        {
            // Releasing twice is avoided because the field is cleared after release.
            if(wakeLock != null)
                wakeLock.Release(); 
        
            // Clearing the field lets the next Acquire start fresh without releasing again.
            wakeLock = null;
        }
    }
}
