using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Name based assignment of a control to the function of a name, regularity, regular and part (index), wherever
    /// the location says, in the argument names the graphics assigner (092) calls it with.
    /// </summary>
    public static class AssignerAssignByNameExtensions
    {
        public static void AssignByName(this Assigner assigner, AssignableControl control, string function,
            AssignerRegularity regularity, int regular = 0, int part = 0,
            AssignerFunctionLocation location = AssignerFunctionLocation.Default)
        {
            assigner.AssignById(control, new FunctionId(function, regularity, regular, part), location);
        }
    }
}
