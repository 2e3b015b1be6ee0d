/*
 * Drives a latched signal-clip flag whose masters show whether any enabled slave is clipped.
 * Slaves report upward: each hardware update on a slave makes every grouping master recompute its
 * display from its enabled slaves. Masters push downward: a value applied to a master is written
 * to its enabled slaves. The flag has no storage and uses no-grouping master/slave grouping.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.ConsoleIO.Control
{
    public class LatchedSignalClipFlagParameterController : IONet.GenericControl.BoolParameterController
    {
        /// <summary>
        /// Shows the slaves' combined state on a master as soon as the controller is built.
        /// </summary>
        public LatchedSignalClipFlagParameterController (NetworkTypes.FunctionId functionId)
            : base (new ClipFlagFunction (functionId))
        {
            ((ClipFlagFunction)GenericFunction).RefreshDisplayIfMaster();
        }

        /// <summary>
        /// Both overrides return false. This turns off applying values through a grouping master
        /// for a mono slave, and turns off applying the value on attachment as primary state
        /// recaller.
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

        [GenericFunctionLib.Storage ("None")]
        private sealed class ClipFlagFunction
            : IONet.GenericControl.GenericFunctions.BoolParameterControlBoolGenericFunction
        {
            private static readonly string[] Legends = { "Clip", "Signal clip" };

            private readonly bool isSlave;

            public ClipFlagFunction (NetworkTypes.FunctionId functionId)
                : base (functionId, Legends, NetworkTypes.AutoSection.Primary, false)
            {
                // Master or slave is fixed at construction from the assigner id's regularity.
                isSlave = NetworkTypes.AssignerRegularityHelper.IsSlaveRegularity (GenericAssignerFunction.Id.Regularity);
            }

            protected override GenericFunctionLib.GenericGrouping BuildGrouping()
            {
                return new GenericFunctionLib.GenericFunctionLib.NoGroupingMasterSlaveGenericGrouping (this);
            }

            public void RefreshDisplayIfMaster()
            {
                if (IsMaster)
                    UpdateMasterDisplay();
            }

            private bool IsMaster
            {
                get
                {
                    return ! isSlave;
                }
            }

            private LatchedSignalClipFlagParameterController Controller
            {
                get
                {
                    return ParameterController as LatchedSignalClipFlagParameterController;
                }
            }

            protected override void UpdateHardware()
            {
                base.UpdateHardware();

                if (isSlave)
                    UpdateGroupingMasters();
            }

            protected override void NewValueApplied()
            {
                base.NewValueApplied();

                if (IsMaster)
                    ApplyToSlaves();
            }


            private IEnumerable < ClipFlagFunction > EnabledSlaveFunctions
            {
                get
                {
                    bool
                        unused;

                    // Cast throws if any slave function is not a ClipFlagFunction. Only slaves
                    // whose controller has output enabled are kept, snapshotted into an array.
                    return Controller.GetSlaveParameterControllerFunctions (out unused)
                                        .Cast < ClipFlagFunction > ()
                                        .Where (function => function.Controller.OutputEnabled)
                                        .ToArray ();
                }
            }

            /// <summary>
            /// If any enabled slave is clipped, every enabled slave is set to false. Otherwise each
            /// enabled slave that is currently false is set to true. Each write uses prepareAgain
            /// false and origin 0.
            /// </summary>
            private void ApplyToSlaves()
            {
                if (AnySlaveClipped())
                {
                    foreach (var slave in EnabledSlaveFunctions)
                        slave.SetValue (NetworkTypes.BoolValueEventArgs.False, prepareAgain: false, origin: 0);
                }
                else
                    foreach (var slave in EnabledSlaveFunctions.Where (function => ! function.CurrentBoolValue.BoolValue))
                        slave.SetValue (NetworkTypes.BoolValueEventArgs.True, prepareAgain: false, origin: 0);
            }

            private void UpdateMasterDisplay()
            {
                var
                    anyClipped = AnySlaveClipped();

                GenericAssignerFunction.ForceDisplay (new NetworkTypes.BoolValueEventArgs (anyClipped));
            }

            /// <summary>
            /// True when at least one enabled slave has a true current value after WhereNotNull
            /// filtering, and false when there are no enabled slaves. Example: slave values true
            /// and false give true; false and false give false.
            /// </summary>
            private bool AnySlaveClipped()
            {
                var
                    values = EnabledSlaveFunctions.Select (function => function.CurrentBoolValue).WhereNotNull ().Select (value => value.BoolValue).ToArray ();

                if (values.Length != 0)
                    return values.Any (value => value);
                return false;
            }

            /// <summary>
            /// Runs on a slave, so each of its grouping masters recomputes from all of that
            /// master's own slaves.
            /// </summary>
            private void UpdateGroupingMasters()
            {
                Controller.ForAllGroupingMasterFunctions(function => ((ClipFlagFunction)function).UpdateMasterDisplay());
            }
        }
    }
}
