/*
 * Bus page function group whose functions can be marked as backfeed wrappers. A wrapper stays
 * bound to its real function only while the path's backfeed bus equals the currently selected bus,
 * and maps to NoFunctionId otherwise. The first wrapper added on a path whose regularity supports
 * backfeed control creates a group control bound to the BackfeedBus function. That control's
 * prepare and display events set busId. Each busId change reapplies contained functions to all
 * control groups, which runs MapFunctionId again for every wrapper.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Container for a specified set of functions which provide Backfeed Control for the Graphics Functions.
    /// Adds simple group Control to logic which stops or allows Backfeed depending on whether the Group is currently the
    /// Selected Bus or not.
    /// </summary>
    public class BackfeedWrapperBusPageFunctionGroup : BusPageFunctionGroup
    {
        private bool isBackfeedInitialized = false;
        /// <summary>
        /// Names of functions whose mapping depends on the backfeed bus. Null until the first
        /// wrapper is added on a backfeed-capable path.
        /// </summary>
        private HashSet<string> backfeedWrapperNames = null;
        private EventAssignerControl backfeedGroupControl = null;
        /// <summary>
        /// Backfeed bus last reported while output was valid; null means unknown.
        /// </summary>
        private RegularAndRegularity busId = null;
        /// <summary>
        /// Validity from the last prepare event; display values are ignored while this is false.
        /// </summary>
        private bool sourceOutputValid = false;
        private readonly object lockTolock = new object();

        public BackfeedWrapperBusPageFunctionGroup(FunctionGroupId groupId, IPagingFunction pagingFunction)
            : base(groupId, pagingFunction)
        {
        }

        private static readonly SeverityTraceSource ts = new SeverityTraceSource("BackfeedWrapperBusPageFunctionGroup", SourceLevels.Warning);

        private void AddBackfeedGroupControl()
        {
            lock (lockTolock)
            {
                backfeedWrapperNames = new HashSet<string>();
            }

            backfeedGroupControl = new EventAssignerControl($"{Id.Name}.BFGroupControl", Id.Regularity, Id.Regular, Id.Index);
            backfeedGroupControl.PrepareChanged += GroupBackfeedBusControlOnPrepareChanged;
            backfeedGroupControl.DisplayChanged += GroupBackfeedBusControlOnDisplayChanged;

            AssignerLib.Assigner.TheAssigner.AssignById(backfeedGroupControl,
                                                            new FunctionId("BackfeedBus",
                                                            Id.Regularity,
                                                            Id.Regular),
                                                            AssignerFunctionLocation.TileApi);

            isBackfeedInitialized = true;
        }

        public FunctionGroup AddBackfeedWrapperFunction(
            string functionName,
            AssignerRegularity? regularity = null,
            int? regular = null,
            int? index = null,
            AssignerFunctionLocation location = AssignerFunctionLocation.TileRuntime)
        {
            // On a path without backfeed control the error is traced but the function is still
            // added as an ordinary, always-bound function.
            if (PathRegularityConfig.HasBackfeedControl(Id.Regularity))
            {
                if (!isBackfeedInitialized)
                    AddBackfeedGroupControl();

                lock (lockTolock)
                {
                    backfeedWrapperNames.Add(functionName);
                }
            }
            else
                ts.TraceEvent(TraceEventType.Error, 0, "Attempt to AddBackfeedWrapperFunction but Group {0}'s Path doesn't support Backfeed Control", Id);

            AddFunction(functionName, regularity, regular, index, location);
            return this;
        }

        protected override NetworkFunctionId MapFunctionId(NetworkFunctionId functionIdFromGroup)
        {
            bool backfeedWrapper;
            lock (lockTolock)
            {
                // A null name set counts as no wrappers, since "== true" turns the null result
                // into false.
                backfeedWrapper = backfeedWrapperNames?.Contains(functionIdFromGroup.Name) == true;
            }

            var functionIdToUse = functionIdFromGroup;
            if (backfeedWrapper)
            {
                bool sourceBusSelected = false;
                // A None regularity is treated like an unknown bus, so wrappers unbind.
                if (busId != null && busId.Regularity != AssignerRegularity.None)
                {
                    var busRegularity = CurBusRegularity;
                    var busRegular = CurBusRegular;
                    // Both parts must match. Example: busId (R, 2) with current bus (R, 2) keeps
                    // the real function; current bus (R, 3) does not.
                    if ((busId.Regularity == busRegularity) && (busId.Regular == busRegular))
                    {
                        sourceBusSelected = true;
                    }
                }
                if (!sourceBusSelected)
                {
                    // The substituted id still passes through the base mapping below.
                    functionIdToUse = new NetworkFunctionId(CommonFunctionIds.NoFunctionId, AssignerFunctionLocation.TileRuntime);
                }
            }
            return base.MapFunctionId(functionIdToUse);
        }

        private void GroupBackfeedBusControlOnPrepareChanged(object sender, PrepareEventArgs e)
        {
            // Invalid output clears the bus at once, so wrappers unbind until a valid prepare and
            // a new bus value arrive.
            sourceOutputValid = e.OutputValid == OutputValidity.Valid;
            if (!sourceOutputValid)
            {
                SetBackfeedBus(null);
            }
        }

        private void GroupBackfeedBusControlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            if (sourceOutputValid)
            {
                // Only RegularityRegularValueEventArgs carry a bus; other types are traced as
                // errors and leave busId unchanged.
                if (e is RegularityRegularValueEventArgs regularityRegularValueEventArgs)
                {
                    SetBackfeedBus(new RegularAndRegularity(regularityRegularValueEventArgs.Regularity, regularityRegularValueEventArgs.Regular));
                }
                else
                {
                    ts.TraceEvent(TraceEventType.Error, 0, "GroupBackfeedBusControlOnDisplayChanged received unsupported ValueEventArgs of type {0}", e.GetType());
                }
            }
        }

        private void SetBackfeedBus(RegularAndRegularity newBusId)
        {
            // The new bus is stored and functions reapplied inside GroupManager.GroupContentLock,
            // so the reapply sees the new value.
            lock (GroupManager.GroupContentLock)
            {
                busId = newBusId;
                ApplyContainedFunctionsToAllControlGroups();
            }
        }

        protected override void ShowInfo()
        {
            base.ShowInfo();

            // Prints "Unknown" when no bus is set.
            Console.WriteLine("Path's current Backfeed Bus: {0}", busId?.ToString() ?? "Unknown");
            lock (lockTolock)
            {
                Console.WriteLine("Group Backfeed Wrapper Functions: {0}",
                    backfeedWrapperNames.AsString(outerBrackets: false, addSpaces: true));
            }
        }
    }
}
