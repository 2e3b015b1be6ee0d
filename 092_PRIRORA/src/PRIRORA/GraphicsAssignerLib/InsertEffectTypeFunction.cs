using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Function to provide an insert effect type icon display for an AssignerFunction.
    /// </summary>
    public class InsertEffectTypeFunction : AssignerFunction
    {
        private readonly AutoEventAssignerControl slotHelperControl;
        private readonly AutoEventAssignerControl rackHelperControl;
        private static readonly EffectsRackSlotContentValueEventArgs BlankSlotContent = new EffectsRackSlotContentValueEventArgs(EffectsRackType.Empty, 0, 0,
                                                                                                              AssignerRegularity.Empty, 0, AssignerRegularity.Empty,
                                                                                                              new System.Collections.Generic.List<int>(),
                                                                                                              0d, string.Empty, new string[] { }); // Default - blank display

        /// <summary>
        /// Constructor for the function class.
        /// </summary>
        /// <param name="name">The function name.</param>
        /// <param name="regularity">The parent regularity.</param>
        /// <param name="regular">The parent regular.</param>
        /// <param name="index">The parent function index.</param>
        /// <param name="insert">The insert slot name suffix.</param>
        public InsertEffectTypeFunction(string name, AssignerRegularity regularity, int regular, int index, string insert)
            : base(name, regularity, regular, index, DisplayAs.EffectTypeIcon, null, InputValidity.NoValidation, OutputValidity.Mandatory, DisplayUnits.None,
                 LedColourType.Red, true)
        {
            // Without an insert name there is no slot to follow; the helpers stay null and the
            // display keeps its default.
            if (string.IsNullOrEmpty(insert))
            {
                return;
            }

            // Two-stage lookup: the first helper tracks which rack slot the insert points at, the
            // second tracks that slot's content.
            slotHelperControl = new AutoEventAssignerControl(name + "_HelperCtrl", regularity, regular, index);
            slotHelperControl.DisplayChanged += OnSlotIdChanged;

            rackHelperControl = new AutoEventAssignerControl(name + "_Rack_HelperCtrl", regularity, regular, index);
            rackHelperControl.DisplayChanged += OnSlotContentChanged;

            var slotFunctionName = "InsertRackSlot" + insert;

            AssignerLib.Assigner.TheAssigner.AssignByName(slotHelperControl, slotFunctionName, regularity, regular, 0, AssignerFunctionLocation.ActiveFunction);
        }

        #region Overridden/Allowed methods

        private void OnSlotIdChanged(object sender, ValueEventArgs e)
        {
            if (e is EffectsRackSlotIdValueEventArgs)
            {
                EffectsRackSlotIdValueEventArgs effectsRackSlotId = (EffectsRackSlotIdValueEventArgs) e;

                // An Empty regularity means the insert is unpatched, so the content helper is
                // released and the icon blanked explicitly, as no content event will follow.
                if (effectsRackSlotId.Regularity != AssignerRegularity.Empty)
                {
                    AssignerLib.Assigner.TheAssigner.AssignByName(rackHelperControl, "FXRackSlotContent", effectsRackSlotId.Regularity, effectsRackSlotId.Regular, 0, AssignerFunctionLocation.ActiveFunction);
                }
                else
                {
                    AssignerLib.Assigner.TheAssigner.AssignByName(rackHelperControl, "No Function", AssignerRegularity.None, 0, 0, AssignerFunctionLocation.Display);
                    SendToDisplays(BlankSlotContent);
                }
            }
        }

        private void OnSlotContentChanged(object sender, ValueEventArgs e)
        {
            // Other event types from the content helper are ignored so the icon display only ever
            // receives slot content.
            if (e is EffectsRackSlotContentValueEventArgs)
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
