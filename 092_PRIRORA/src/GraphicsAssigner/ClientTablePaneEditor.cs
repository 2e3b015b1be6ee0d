using System;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using static PRIRORA.GraphicsAssignerLib.SelectSwitchManager.SelectSwitchManager;

namespace GraphicsAssigner
{
    internal class ClientTablePaneEditor
    {
        #region properties
        /// <summary>
        /// The instance of  GraphicsAssignerControl that is associated with the choice of the function
        /// also make sure the leds send the right payload
        /// </summary>
        public ActionLoaderPaneEditor LastSwitchPressed
        {
            get { return lastSwitchPressed; }
            set { lastSwitchPressed = value; }
        }

        /// <summary>
        /// Selection mode ( crossPoint or multibank )
        /// CrossPoint or Multibank
        /// </summary>
        public SelectSwitchMode SelectMode
        {
            get { return selectMode; }
            private set { selectMode = value; }
        }

        /// <summary>
        /// Name of function.
        /// </summary>
        public string FunctionName
        {
            get { return functionName; }
            private set { functionName = value; }
        }

        /// <summary>
        /// Location where the function is to be assigned.
        /// </summary>
        public AssignerFunctionLocation FunctionLocation
        {
            get { return functionLocation; }
            private set { functionLocation = value; }
        }

        /// <summary>
        /// Index of the function.
        /// </summary>
        public int Index
        {
            get { return index; }
            private set { index = value; }
        }

        /// <summary>
        /// Select Function.
        /// </summary>
        public bool GetSelectFunction
        {
            get { return getSelectFunction; }
            private set { getSelectFunction = value; }
        }

        /// <summary>
        /// DeAssign Function.
        /// </summary>
        public DeAssignSelectSwitchFn DeAssignFunction
        {
            get { return deAssignFunction; }
            private set { deAssignFunction = value; }
        }

        /// <summary>
        /// Invalid Regularity/Regular.
        /// </summary>
        public IsInvalidRegularityRegularAssignment IsInvalidRegularityRegular
        {
            get { return isInvalidRegularityRegular; }
            private set { isInvalidRegularityRegular = value; }
        }
        #endregion
        /// <summary>
        /// The instance of  GraphicsAssignerControl that is associated with the choice of the function
        /// also make sure the leds send the right payload
        /// </summary>
        private ActionLoaderPaneEditor lastSwitchPressed;
        /// <summary>
        /// Selection mode ( crossPoint or multibank )
        /// CrossPoint or Multibank
        /// </summary>
        private SelectSwitchManager.SelectSwitchManager.SelectSwitchMode selectMode;
        /// <summary>
        /// Name of function.
        /// </summary>
        private string functionName;
        /// <summary>
        /// Location where the function is to be assigned.
        /// </summary>
        private AssignerFunctionLocation functionLocation;
        /// <summary>
        /// Index of the function.
        /// </summary>
        private int index;
        /// <summary>
        /// Select Function.
        /// </summary>
        private bool getSelectFunction;
        /// <summary>
        /// DeAssign Function.
        /// </summary>
        private DeAssignSelectSwitchFn deAssignFunction;
        /// <summary>
        /// Invalid Regularity/Regular check.
        /// </summary>
        private IsInvalidRegularityRegularAssignment isInvalidRegularityRegular;

        #region constructor
        /// <summary>
        /// Constructor for the building the switch state manager
        /// </summary>
        /// <param name="functionName"></param>
        /// <param name="index"></param>
        /// <param name="getSelectFunction"></param>
        /// <param name="selectMode"></param>
        /// <param name="functionLocation"></param>
        /// <param name="deAssignFunction"></param>
        /// <param name="isInvalidRegularityRegular"></param>
        public ClientTablePaneEditor(string functionName, int index,
            bool getSelectFunction,
            SelectSwitchManager.SelectSwitchManager.SelectSwitchMode selectMode, AssignerFunctionLocation functionLocation,
            SelectSwitchManager.SelectSwitchManager.DeAssignSelectSwitchFn deAssignFunction = null, SelectSwitchManager.SelectSwitchManager.IsInvalidRegularityRegularAssignment isInvalidRegularityRegular = null)
        {
            Index = index;
            // No switch counts as pressed until the manager records one.
            LastSwitchPressed = null;
            FunctionName = functionName;
            SelectMode = selectMode;
            GetSelectFunction = getSelectFunction;
            FunctionLocation = functionLocation;
            // Both delegates are optional and may stay null; RegisterAddin handles a null check.
            DeAssignFunction = deAssignFunction;
            IsInvalidRegularityRegular = isInvalidRegularityRegular;
        }
        #endregion
        #region interface members
        public bool RegisterAddin(RegularAndRegularity regularAndRegularity)
        {
            // With no check delegate given, every assignment counts as valid, so false is
            // returned.
            return (null != IsInvalidRegularityRegular && IsInvalidRegularityRegular(regularAndRegularity.Regularity, regularAndRegularity.Regular));
        }
        #endregion
    }
}
