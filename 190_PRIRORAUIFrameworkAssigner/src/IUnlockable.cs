/*
 * Reports an unlock flag and lets callers set it through SetUnlockState.
 */
namespace PRIRORA.UIFramework.Assigner
{
    public interface IUnlockable
    {
        bool IsUnlocked { get; }
        void SetUnlockState(bool unlockState);
    }
}
