/*
 * Holds one select switch function: the name, index, mode and function location the manager hands
 * to the assigner, and whether switches take a per-path select function. It also holds the
 * optional callbacks for deassignment and for rejecting paths. The manager builds one for its base
 * function and a new one for each differing Assign, and keeps the last switch pressed on it for
 * range selection.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.GraphicsAssignerLib.SelectSwitchManager;
using PRIRORA.GraphicsAssignerLib.SelectSwitchManager;

namespace GraphicsAssigner
{
    internal class SelectFunctionInfo
    {
        private SelectSwitch lastSwitchPressed;

        public SelectFunctionInfo(string functionName, int index, bool getSelectFunction, SelectSwitchManager.SelectSwitchMode selectMode, AssignerFunctionLocation functionLocation, SelectSwitchManager.DeAssignSelectSwitchFn deAssignFunction = null, SelectSwitchManager.IsInvalidRegularityRegularAssignment invalidRegularityRegularDelegate = null)
        {
            Index = index;
            LastSwitchPressed = null;
            FunctionName = functionName;
            SelectMode = selectMode;
            GetSelectFunction = getSelectFunction;
            FunctionLocation = functionLocation;
            DeAssignFunction = deAssignFunction;
            IsInvalidRegularityRegular = invalidRegularityRegularDelegate;
        }

        public SelectSwitch LastSwitchPressed
        {
            get { return lastSwitchPressed; }
            set { lastSwitchPressed = value; }
        }

        public SelectSwitchManager.SelectSwitchMode SelectMode { get; private set; }
        public string FunctionName { get; private set; }
        public AssignerFunctionLocation FunctionLocation { get; private set; }
        public int Index { get; private set; }
        public bool GetSelectFunction { get; private set; }

        public SelectSwitchManager.DeAssignSelectSwitchFn DeAssignFunction { get; private set; }
        public SelectSwitchManager.IsInvalidRegularityRegularAssignment IsInvalidRegularityRegular { get; private set; }

        /// <summary>
        /// Returns false when no rejecting delegate was given, so every path is then valid;
        /// otherwise the delegate decides from the path's regularity and regular.
        /// </summary>
        public bool IsInvalidPath(RegularAndRegularity path)
        {
            return IsInvalidRegularityRegular != null && IsInvalidRegularityRegular(path.Regularity, path.Regular);
        }
    }
}
