/*
 * A local-ownership-state controller whose boolean function takes part in a master/slave group. A
 * master acts as a toggle: if all enabled slaves are on it turns them all off, otherwise it turns
 * on each enabled slave that is off or unset. When a slave's hardware is updated, every grouping
 * master redisplays on only if all enabled slaves that have a value are on. The function is built
 * with NoGenericStorage and NoGroupingMasterSlaveGenericGrouping.
 */
using PRIRORA.NetworkTypes;
using System.Linq;
using PRIRORA.GenericFunctionLib;
using PRIRORA.GenericFunctionLib.GenericFunctionLib;
using PRIRORA.IONet.GenericControl;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
    public class GroupedLocalOwnershipStateParameterController : LocalOwnershipStateParameterController
    {
        sealed class GroupedLocalOwnershipStateGenericFunction : LocalOwnershipStateGenericFunction
        {
            public GroupedLocalOwnershipStateGenericFunction(FunctionId functionId, AutoSection autoSection)
                : base(functionId, autoSection,
                    CreateStorage,
                    CreateGrouping)
            {
            }

            static GenericGrouping CreateGrouping(BoolGenericFunction function)
            {
                return new NoGroupingMasterSlaveGenericGrouping(function);
            }

            static GenericStorage CreateStorage(BoolGenericFunction function)
            {
                return new NoGenericStorage(function);
            }

            /// <summary>
            /// Called from the controller's constructor after the base has been built, so a master
            /// starts by showing the slaves' combined state.
            /// </summary>
            public void InitialiseMasterDisplay()
            {
                if (IsMaster) RefreshMasterDisplay();
            }

            /// <summary>
            /// Null if the owning controller is not a
            /// GroupedLocalOwnershipStateParameterController.
            /// </summary>
            GroupedLocalOwnershipStateParameterController GroupedController { get { return ((IParameterControllerFunction)this).ParameterController as GroupedLocalOwnershipStateParameterController; } }
            AssignerRegularity FunctionRegularity { get { return GenericAssignerFunction.Id.Regularity; } }

            protected override void UpdateHardware()
            {
                base.UpdateHardware();

                // A slave change can alter the all-on result, so every master recomputes its
                // display.
                if (IsSlave) RefreshMasterDisplays();
            }

            protected override void NewValueApplied()
            {
                base.NewValueApplied();

                // Only a master propagates its newly applied value. Slaves apply theirs locally.
                if (IsMaster) ApplyMasterValueToSlaves();
            }

            System.Collections.Generic.IEnumerable<GroupedLocalOwnershipStateGenericFunction> EnabledSlaveFunctions
            {
                get
                {
                    bool _;
                    // The out flag is discarded. ToArray takes a snapshot of the slaves, filtered
                    // by whether each slave's own controller has output enabled.
                    return GroupedController.GetSlaveParameterControllerFunctions(out _)
                        .Cast<GroupedLocalOwnershipStateGenericFunction>()
                        .Where(function => function.GroupedController.OutputEnabled)
                        .ToArray();
                }
            }

            bool IsMaster { get { return AssignerRegularityHelper.IsMasterRegularity(FunctionRegularity); } }

            void ApplyMasterValueToSlaves()
            {
                // For example, slaves on, off and unset make two of them turn on. If all three are
                // on, all three turn off.
                if (AreAllSlavesOn())
                {
                    foreach (var slave in EnabledSlaveFunctions)
                        slave.SetValue(BoolValueEventArgs.False, false);
                }
                else
                {
                    // Slaves that are already on are skipped, so they are not set again.
                    foreach (var slave in EnabledSlaveFunctions.Where(function => function.CurrentBoolValue == null || !function.CurrentBoolValue.BoolValue))
                        slave.SetValue(BoolValueEventArgs.True, false);
                }
            }

            void RefreshMasterDisplay()
            {
                var allSlavesOn = AreAllSlavesOn();
                // ForceDisplay shows the combined slave state on the master.
                GenericAssignerFunction.ForceDisplay(new BoolValueEventArgs(allSlavesOn));
            }

            bool AreAllSlavesOn()
            {
                // Slaves without a current value are left out of the check, not counted as off.
                var slaveValues = EnabledSlaveFunctions
                    .Select(function => function.CurrentBoolValue)
                    .WhereNotNull()
                    .Select(value => value.BoolValue)
                    .ToArray();

                // With no values the result is false. For example, [on, unset] reduces to [true],
                // which gives true.
                return (slaveValues.Length != 0) && slaveValues.All(isOn => isOn);
            }

            bool IsSlave { get { return AssignerRegularityHelper.IsSlaveRegularity(FunctionRegularity); } }

            void RefreshMasterDisplays()
            {
                // Each grouping master is cast to this function type and redisplayed.
                GroupedController.ForAllGroupingMasterFunctions(function => ((GroupedLocalOwnershipStateGenericFunction)function).RefreshMasterDisplay());
            }
        }

        public GroupedLocalOwnershipStateParameterController(FunctionId functionId, AutoSection autoSection = AutoSection.None)
            : base(new GroupedLocalOwnershipStateGenericFunction(functionId, autoSection))
        {
            ((GroupedLocalOwnershipStateGenericFunction) GenericFunction).InitialiseMasterDisplay();
        }

        /// <summary>
        /// This controller returns false for both base-class hooks below.
        /// </summary>
        protected override bool AppliesParameterValuesViaGroupingMasterWhenMonoSlave { get { return false; } }

        protected override bool AppliesValueToParameterUponAttachmentAsPrimaryStateRecaller { get { return false; } }
    }
}
