/*
 * Declares a single parameterless step that makes the initial assignments.
 */
namespace PRIRORA.UIFramework.Assigner
{
    public interface IMakesInitialAssignments
    {
        void MakeInitialAssignments();
    }
}
