/*
 * Accepts progress updates carried in ProgressPopupValueEventArgs.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner.Versioning
{
    public interface IHandlesProgress
    {
        void HandleProgress(ProgressPopupValueEventArgs progressArgs);
    }
}
