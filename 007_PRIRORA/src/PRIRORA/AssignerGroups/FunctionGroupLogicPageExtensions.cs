using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// A function group's function at a location, as the overview's groups (132) name the location (logicPage).
    /// </summary>
    public static class FunctionGroupLogicPageExtensions
    {
        /// <summary>
        /// The function of a name at the group's regularity, regular and index, at the location given.
        /// </summary>
        public static FunctionGroup AddFunction(this FunctionGroup functionGroup, string functionName, AssignerFunctionLocation logicPage)
        {
            return functionGroup.AddFunction(functionName, logicPage);
        }
    }
}
