using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Assignment of this process's control of a name to the function of a name, both with the ids' own defaults
    /// (regularity Global, regular 0, index 0), wherever the assigner finds the function; 134's quick control labels
    /// assign their path name option switch so.
    /// </summary>
    public static class AssignerAssignByKeyExtensions
    {
        public static void AssignByName(this Assigner assigner, string controlName, string functionKey)
        {
            assigner.AssignById(new ControlId(controlName), AssignerControlLocation.Local, new FunctionId(functionKey),
                AssignerFunctionLocation.Default);
        }
    }
}
