/*
 * Shows a wireless RF status as an integer on master and slave functions, where a master displays
 * the lowest current value among its output-enabled slaves. A slave's UpdateHardware asks every
 * grouping master of its controller to recompute that minimum. The controller constructor makes a
 * master show the minimum once, at creation. The value is never stored.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.GenericControl;
using PRIRORA.IONet.GenericControl.GenericFunctions;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System.Linq;

namespace PRIRORA.ConsoleIO.Control {
    public sealed class WirelessRfStatusParameterController : IntParameterController {
        [Grouping("None")]
        [ActionLinkable(true)]
        [Storage("None")]
        private sealed class RfStatusFunction : ParameterControlIntRealGenericFunction {
            private static readonly string[] ConstructionOrder = new string[] { "RfSt", "RF Status" };

            /// <summary>
            /// Fixed at construction from the function id's regularity. It decides which of the two
            /// display paths below may run, and the asserts enforce this.
            /// </summary>
            private readonly bool isSlave;

            public RfStatusFunction(FunctionId functionId)
                : base(0, 0, 255) {
                this.isSlave = AssignerRegularityHelper.IsSlaveRegularity(functionId.Regularity);
                this.SetFunctions(new KnobGenericAssignerFunction(functionId, DisplayAs.Integer, ConstructionOrder, this),
                                  new NoGenericStorage(this),
                                  new PRIRORA.GenericFunctionLib.GenericFunctionLib.NoGroupingMasterSlaveGenericGrouping(this));
            }

            /// <summary>
            /// After the base applies a slave's new value, each master is refreshed so that its
            /// minimum takes the change into account.
            /// </summary>
            protected override void UpdateHardware() {
                base.UpdateHardware();
                if (this.isSlave) {
                    this.RefreshMasterDisplays();
                }
            }

            internal void InitialiseDisplay() {
                if (!this.isSlave) {
                    this.DisplayMinimumSlaveValue();
                }
            }

            private void DisplayMinimumSlaveValue() {
                PriroraAssert.Assert(!this.isSlave);

                var parameterController = ((IParameterControllerFunction)this).ParameterController as WirelessRfStatusParameterController;
                if (parameterController != null) {
                    // Example: output-enabled slaves at 200 and 150, plus a disabled slave at 10,
                    // give [200, 150], so the master shows 150.
                    int[] slaveValues =
                        parameterController.GetSlaveParameterControllerFunctions(out bool infoUnavailable).OfType<RfStatusFunction>()
                            .Where(function => ((IParameterControllerFunction)function).ParameterController.OutputEnabled)
                            .Select(function => function.CurrentIntValue).ToArray();
                    // With no enabled RfStatus slaves the display is left as it was; Min would
                    // throw on an empty array.
                    if (slaveValues.Any()) {
                        this.GenericAssignerFunction.ForceDisplay(new RealValueEventArgs(slaveValues.Min()));
                    }
                }
            }

            private void RefreshMasterDisplays() {
                PriroraAssert.Assert(this.isSlave);

                (((IParameterControllerFunction)this).ParameterController as WirelessRfStatusParameterController)?.ForAllGroupingMasterFunctions(
                    master => ((RfStatusFunction)master).DisplayMinimumSlaveValue());
            }
        }

        protected override bool AppliesParameterValuesViaGroupingMasterWhenMonoSlave => false;
        protected override bool AppliesValueToParameterUponAttachmentAsPrimaryStateRecaller => false;

        public WirelessRfStatusParameterController(FunctionId functionId)
            : base(new RfStatusFunction(functionId)) {
            PriroraAssert.Assert(functionId != null, "functionId != null");

            var rfStatusFunction = (RfStatusFunction)this.GenericFunction;

            // we have to wait until it's finished constructing before we can call InitialiseDisplay
            rfStatusFunction.InitialiseDisplay();
        }
    }
}
