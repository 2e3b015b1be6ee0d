/*
 * Shows a wireless battery status as an integer on a knob display, with masters showing the lowest
 * value among their enabled slaves. The function is assembled by hand from a knob assigner, no
 * storage and no-grouping master/slave grouping. Slaves push upward: each hardware update on a
 * slave asks every grouping master to recompute. A master also recomputes once when its controller
 * is built.
 */
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.ConsoleIO.Control
{
    public sealed class WirelessBatteryStatusParameterController : IONet.GenericControl.IntParameterController
    {
        public WirelessBatteryStatusParameterController (NetworkTypes.FunctionId functionId)
            : base (new BatteryStatusFunction (functionId))
        {
            PriroraAssert.Assert (functionId != null, "functionId != null");
            ((BatteryStatusFunction)GenericFunction).RefreshDisplayIfMaster();
        }

        /// <summary>
        /// Both overrides return false. Values are therefore not applied through a grouping master
        /// for a mono slave, nor applied on attachment as primary state recaller.
        /// </summary>
        protected override bool AppliesParameterValuesViaGroupingMasterWhenMonoSlave
        {
            get
            {
                return false;
            }
        }

        protected override bool AppliesValueToParameterUponAttachmentAsPrimaryStateRecaller
        {
            get
            {
                return false;
            }
        }

        [GenericFunctionLib.Grouping ("None")]
        [GenericFunctionLib.Storage ("None")]
        [GenericFunctionLib.ActionLinkable (true)]
        private sealed class BatteryStatusFunction
            : IONet.GenericControl.ParameterControlIntRealGenericFunction
        {
            private readonly bool isSlave;

            public BatteryStatusFunction (NetworkTypes.FunctionId functionId)
                : base (0, 0, 255)
            {
                // Master or slave is fixed here from the function id's regularity, and that
                // decides which of the update paths below may run.
                isSlave = NetworkTypes.AssignerRegularityHelper.IsSlaveRegularity (functionId.Regularity);
                this.SetFunctions (new GenericFunctionLib.KnobGenericAssignerFunction (functionId, NetworkTypes.DisplayAs.Knob_FineFourPointLed_64Segment, Legends, this, false), 
                new GenericFunctionLib.NoGenericStorage (this), 
                new GenericFunctionLib.GenericFunctionLib.NoGroupingMasterSlaveGenericGrouping (this));
            }

            private static readonly string[] Legends = { "BtSt", "Battery Status" };

            protected override void UpdateHardware()
            {
                base.UpdateHardware();

                if (isSlave)
                    UpdateGroupingMasters();
            }

            internal void RefreshDisplayIfMaster()
            {
                if (!isSlave)
                    UpdateMasterDisplay();
            }

            /// <summary>
            /// Uses OfType, so slave functions of other types are skipped. Example: enabled slaves
            /// reading 120, 45 and 200 display 45. With no enabled slaves the display is left
            /// unchanged.
            /// </summary>
            private void UpdateMasterDisplay()
            {
                PriroraAssert.Assert (! isSlave);

                var
                    controller
                        = ParameterController as WirelessBatteryStatusParameterController;

                if (controller != null)
                {
                    var
                        slaveValues
                            = controller.GetSlaveParameterControllerFunctions (out _)
                                        .OfType< BatteryStatusFunction > ()
                                        .Where (function => function.ParameterController.OutputEnabled)
                                        .Select (function => function.CurrentIntValue)
                                        .ToArray();

                    if (slaveValues.Any ())
                        GenericAssignerFunction.ForceDisplay (new NetworkTypes.RealValueEventArgs (slaveValues.Min ()));
                }
            }


            /// <summary>
            /// Does nothing when the controller is not a WirelessBatteryStatusParameterController,
            /// through the null-conditional call.
            /// </summary>
            private void UpdateGroupingMasters()
            {
                PriroraAssert.Assert (isSlave);
                (ParameterController as WirelessBatteryStatusParameterController)?.ForAllGroupingMasterFunctions(function => ((BatteryStatusFunction)function).UpdateMasterDisplay());
            }
        }
    }
}
