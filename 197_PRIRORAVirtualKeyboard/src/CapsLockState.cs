/*
 * Lists three letter-case states, from plain lowercase to locked uppercase.
 */
namespace PRIRORA.VirtualKeyboard
{
    public enum CapsLockState
    {
        Lowercase,
        UppercaseOnce,
        UppercaseLock
    }
}
