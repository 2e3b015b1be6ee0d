using System;
using PRIRORA.NetworkTypes;

namespace GraphicsAssigner
{
    /// <summary>
    /// This class encapsulates the switch function and the switch bank
    /// Different from the Crosspoint Manager, as the Cross point manager sits at the top
    /// with all switches assigned to it, whereas this class represents a single switch function.
    /// </summary>
    internal class ActionLoaderPaneEditor : IComparable<ActionLoaderPaneEditor>
    {
        private readonly int switchIndex;
        private readonly BuilderConverterPaneEditor switchFunction;
        private readonly DeploymentTypePaneEditor ledControl;
        private readonly OptionsOptionsPaneEditor group;

        public ActionLoaderPaneEditor(FunctionId functionId, int regionIndex, OptionsOptionsPaneEditor group)
        {
            this.group = group;
            // Each region spans 16 regulars and starts one above its base. For example, region
            // index 2 gives 2*16+1 = 33, so regular 35 becomes switch index 2.
            var iRegionIndex = AssignerRegularityHelper.ToIndex(AssignerRegularity.Region, regionIndex)
                               * 16 +
                               1;
            //This value is for the function identifier
            this.switchIndex = functionId.Regular - iRegionIndex;
            ledControl = new DeploymentTypePaneEditor(functionId, this);

            switchFunction = new BuilderConverterPaneEditor(functionId, this);
        }



        /// <summary>
        /// This is to retrieve the group the switch belongs to
        /// </summary>
        public OptionsOptionsPaneEditor Group
        {
            get { return group; }
        }

        /// <summary>
        /// Gets the Assignable reference for this function's LED. 
        /// </summary>
        public DeploymentTypePaneEditor DeployDeployment
        {
            get { return ledControl; }
        }

        /// <summary>
        /// Whether the LED of this switch is lit.
        /// </summary>
        public bool OpenSolution
        {
            get { return ledControl.IsOn; }
        }


        public void ConnectNetwork(PrepareEventArgs prepareArgs)
        {
            switchFunction.ListAddin(prepareArgs);
        }

        /// <summary>
        /// This is for handle up the bitmap to the button.
        /// </summary>
        /// <param name="value"></param>
        public void ExitOptions(ValueEventArgs value)
        {
            switchFunction.SendToDisplays(value);
            // The selected index is published only for a lit switch when the manager's ViewMemory
            // flag is true.
            if ((group.Manager.ViewMemory == true) && (this.OpenSolution == true))
            {
                group.Manager.SelectedIndexFunction.DetachActivity = switchIndex;
            }

        }
        /// <summary>
        /// This is for call when we have a change of the input.
        /// </summary>
        /// <param name="value"></param>
        public void ResolveDevice(ValueEventArgs value)
        {
            if (value is SwitchValueEventArgs switchEventArgs)
            {
                Group.Manager.UpdateProcess(this, switchEventArgs);
            }
        }

        public void RegisterAddin(SwitchValueEventArgs value)
        {
            ledControl?.Send(value);
        }

        public int CompareTo(ActionLoaderPaneEditor other)
        {
            // Orders by group first and then by switch index within the group.
            int iResult = Group.ConnectNetwork.CompareTo(other.Group.ConnectNetwork);
            return (iResult == 0) ? switchIndex.CompareTo(other.switchIndex) : iResult;
        }
    }
}
