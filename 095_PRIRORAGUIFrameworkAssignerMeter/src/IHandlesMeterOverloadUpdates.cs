/*
 * Declares a one-method interface that receives a meter's overload state as a bool.
 */
namespace PRIRORA.GUIFramework.Assigner.Meters
{

    public interface IHandlesMeterOverloadUpdates
    {
        void UpdateOverloadState(bool overloadState);
    }
};
