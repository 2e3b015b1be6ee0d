/*
 * Models one select switch within a switch group by pairing a SelectSwitchFunction, which carries
 * display output and input, with a SelectManagerControl, which tracks the LED on state. Input
 * arriving on the function is passed here and handed to the group's manager. Display values
 * arriving on the control are sent back out through the function. When the switch is on, it also
 * publishes its offset as the manager's selected index. The offset is the function's regular
 * relative to its board base, and it also orders switches within a group.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace GraphicsAssigner
{
    /// <summary>
    ///     Encapsulates functionality relating to a individual switch that isn't pressed (and may not be controller) by this
    ///     controller explicitly. The only requirements this group makes on the switch are the value it returns when a reset
    ///     is performed and the value it returns when the downstream device layout is in a specific configuration.
    /// </summary>
    internal class SelectSwitch : IComparable<SelectSwitch>
    {
        private readonly int defaultValue;
        private readonly SelectSwitchFunction selectSwitch;
        private readonly SelectManagerControl selectManager;
        private readonly ISelectSwitchGroup eventArgs;

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Checked in constructor."), SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Checked in constructor.")]
        public SelectSwitch(FunctionId functionId, int regular, ISelectSwitchGroup eventArgs)
        {
            this.eventArgs = eventArgs;

            // The base is the ToIndex result times 16 plus 1, so a result of 2 gives a base of 33.
            int boardIndexBase = AssignerRegularityHelper.ToIndex(AssignerRegularity.Aux, regular) * 16 + 1;

            // Zero-based offset from the board base, so a regular of 35 with base 33 gives 2. This
            // offset is both the published selected index and the secondary sort key.
            defaultValue = functionId.Regular - boardIndexBase;

            selectManager = new SelectManagerControl(functionId, this);
            selectSwitch = new SelectSwitchFunction(functionId, this);
        }

        public ISelectSwitchGroup Group
        {
            get
            {
                return eventArgs;
            }
        }

        public SelectManagerControl Control
        {
            get
            {
                return selectManager;
            }
        }

        public bool IsOn
        {
            get
            {
                return selectManager.IsOn;
            }
        }
#region Manage the switch from the controller level up.

        public void Prepare(PrepareEventArgs prepareEventArgs)
        {
            selectSwitch.SetPrepareData(prepareEventArgs);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Checked in constructor.")]
        public void Display(ValueEventArgs value)
        {
            selectSwitch.SendToDisplays(value);

            // manage the indexer here in this instance because it doesn't unregister itself like the
            // indicator does
            if (Group.Manager.IsBaseFuncsAssigned && IsOn)
            {
                Group.Manager.SelectedIndexFunction.SelectedIndex = defaultValue;
            }
        }

        public void Input(ValueEventArgs e)
        {
            var switchValueEventArgs = e as SwitchValueEventArgs;

            if (switchValueEventArgs != null)
            {
                // Values that are not switch events are dropped. Switch events go to the manager
                // together with this switch, so it knows which switch was pressed.
                Group.Manager.HandleSwitchEvent(this, switchValueEventArgs);
            }
        }
#endregion

#region Simulate manage the switch from this group (not controller) perspective


        public void SimulateInput(SwitchValueEventArgs e)
        {
            if (selectManager != null)
            {
                // Routes the event through the control's Send rather than through the function's
                // input path.
                selectManager.Send(e);
            }
        }
#endregion

        #region IComparable<SelectSwitch> Members

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Checked in constructor."), SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Checked in constructor.")]
        public int CompareTo(SelectSwitch other)
        {
            // Orders switches by group Id first and then by board offset. With equal Ids, offsets
            // 0 and 3 give a negative result.
            var bayCompare = Group.Id.CompareTo(other.Group.Id);
            if (bayCompare == 0)
            {
                return defaultValue.CompareTo(other.defaultValue);
            }
            return bayCompare;
        }

        #endregion
    }
}
