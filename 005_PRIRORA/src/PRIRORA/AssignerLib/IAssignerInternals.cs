/*
 * Declares assigner operations for finding functions held locally, by id or by name, regularity,
 * regular and index, reading control and function dictionary sizes, getting and setting latency
 * mode, and registering functions.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    // Internal functions
    public interface IAssignerInternals
    {
        AssignableFunction FindFunctionLocally(FunctionId functionId);

        AssignableFunction FindFunctionLocally(string functionName, AssignerRegularity functionRegularity, int functionRegular,
            int functionIndex);

        int GetControlDictionarySize();

        int GetFunctionDictionarySize();

        void SetAssignerLatencyMode(AssignerLatencyMode latencyMode);

        AssignerLatencyMode GetAssignerLatencyMode();

        void RegisterFunction(AssignableFunction assignableFunction);
    }
}
