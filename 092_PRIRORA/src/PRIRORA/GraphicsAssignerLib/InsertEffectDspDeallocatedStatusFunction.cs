using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Function to provide an insert effect DSP deallocated status display for an AssignerFunction.
    /// </summary>
    public class InsertEffectDspDeallocatedStatusFunction : AssignerFunction
    {
        private readonly AutoEventAssignerControl slotHelperControl;
        private readonly AutoEventAssignerControl rackHelperControl;

        private static readonly LedValueEventArgs LedOff = LedValueEventArgs.Off;

        /// <summary>
        /// Constructor for the function class.
        /// </summary>
        /// <param name="name">The function name.</param>
        /// <param name="regularity">The parent regularity.</param>
        /// <param name="regular">The parent regular.</param>
        /// <param name="index">The parent function index.</param>
        /// <param name="insert">The insert slot name suffix.</param>
        public InsertEffectDspDeallocatedStatusFunction(string name, AssignerRegularity regularity, int regular, int index, string insert)
            : base(name, regularity, regular, index, DisplayAs.None, null, InputValidity.NoValidation, OutputValidity.Mandatory, DisplayUnits.None,
                 LedColourType.Red, true)
        {
            // Without an insert name no helpers are created and the lamp stays at its default.
            if (string.IsNullOrEmpty(insert))
            {
                return;
            }

            // The first helper tracks the rack slot for the insert; the second follows that slot's
            // DSP deallocated state.
            slotHelperControl = new AutoEventAssignerControl(name + "_HelperCtrl", regularity, regular, index);
            slotHelperControl.DisplayChanged += OnSlotIdChanged;

            rackHelperControl = new AutoEventAssignerControl(name + "_Rack_HelperCtrl", regularity, regular, index);
            rackHelperControl.DisplayChanged += OnDeallocatedChanged;

            var slotFunctionName = "InsertRackSlot" + insert;

            AssignerLib.Assigner.TheAssigner.AssignByName(slotHelperControl, slotFunctionName, regularity, regular, 0, AssignerFunctionLocation.ActiveFunction);
        }

        #region Overridden/Allowed methods

        private void OnSlotIdChanged(object sender, ValueEventArgs e)
        {
            if (e is EffectsRackSlotIdValueEventArgs)
            {
                EffectsRackSlotIdValueEventArgs effectsRackSlotId = (EffectsRackSlotIdValueEventArgs) e;

                // Unpatched insert: the status helper is released and the lamp forced off, since
                // no status event will arrive for it.
                if (effectsRackSlotId.Regularity != AssignerRegularity.Empty)
                {
                    AssignerLib.Assigner.TheAssigner.AssignByName(rackHelperControl, "DSPDeallocated", effectsRackSlotId.Regularity, effectsRackSlotId.Regular, 0, AssignerFunctionLocation.ActiveFunction);
                }
                else
                {
                    AssignerLib.Assigner.TheAssigner.AssignByName(rackHelperControl, "No Function", AssignerRegularity.None, 0, 0, AssignerFunctionLocation.Display);
                    SendToDisplays(LedOff);
                }
            }
        }

        private void OnDeallocatedChanged(object sender, ValueEventArgs e)
        {
            // Only lamp values are passed through to the display.
            if (e is LedValueEventArgs)
            {
                SendToDisplays(e);
            }
        }



        /// <summary>
        /// Send e values from the control function into the Assigners core function.
        /// </summary>
        /// <param name="e">The ValueEventArgs containing the data to be sent.</param>
        protected override void Input(ValueEventArgs e)
        {
            // Do not input anything
        }
        #endregion

    }
}
