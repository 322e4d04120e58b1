using LorreLio.Interfaces;

namespace LorreLio
{
    /// <summary>
    /// Guards against a second tap starting the same action while the first is still running.
    /// TapLockMixinVars is a struct, so it is read, changed and assigned back.
    /// </summary>
    public static class TapLockExtensions
    {
        /// <summary>
        /// False when the lock is already held; otherwise takes it and returns true.
        /// </summary>
        public static bool AcquireTapLock(this ITapLockMixin mixin)
        {
            var vars = mixin.TapLockMixinVars;
            if (vars.Locked)
                return false;
            vars.Locked = true;
            mixin.TapLockMixinVars = vars;
            return true;
        }

        public static void ReleaseTapLock(this ITapLockMixin mixin)
        {
            var vars = mixin.TapLockMixinVars;
            vars.Locked = false;
            mixin.TapLockMixinVars = vars;
        }
    }
}
