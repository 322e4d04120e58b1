/*
 * The property returns a struct copy, so Locked changes only by assigning a whole
 * TapLockMixinVars.
 */
namespace LorreLio.Interfaces
{
    public struct TapLockMixinVars
    {
        public bool Locked;
    }

    public interface ITapLockMixin
    {
        TapLockMixinVars TapLockMixinVars { get; set; }
    }
}
