/*
 * Maps a FunctionId to its AssignerFunctionLocation.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public interface IProvidesFunctionsLocation
    {
        AssignerFunctionLocation GetFunctionsLocation(FunctionId functionId);
    }
}
