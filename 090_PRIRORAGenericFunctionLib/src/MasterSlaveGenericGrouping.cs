/*
 * Keeps master/slave links between generic functions and derives each function's output from its
 * own ungrouped value and the values of its masters. Each slave holds a set of links to its
 * masters, with the master's display value recorded when the link was made, and each master holds
 * a set of its slaves. ProcessGrouping folds every master's contribution onto the ungrouped value,
 * applies the result, then pushes the change down to every slave, which repeats the process for
 * its own slaves. FindUngroupedVal runs the reverse conversion. Derived classes supply the
 * per-master arithmetic, and a single static lock guards the link sets of every instance.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerLib;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Abstract class that provides masters/slave support for generic functions.
    /// If there is a master, then the output value of the generic function is not its internal value, but some derived output
    /// based on the master's value and the requirements of the derived class.
    /// </summary>
    public abstract class MasterSlaveGenericGrouping : GenericGrouping
    {
        /// <summary>
        /// Shared by all derived groupings, which write their own warnings to it as well.
        /// </summary>
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MasterSlaveGenericGrouping");

        /// <summary>
        /// Returned when no links exist, so callers get a non-null list without a new allocation;
        /// it is one list shared by every instance.
        /// </summary>
        private static readonly List<GenericFunction> s_emptyFunctions = new List<GenericFunction>();
        /// <summary>
        /// One lock for every instance, because a link change touches both the slave's masters set
        /// and the master's slaves set; the nested locking in AddMaster and AddSlave works because
        /// C# locks are re-entrant on the same thread.
        /// </summary>
        protected static readonly object s_groupingLock = new object();

        /// <summary>
        /// Both sets are null while empty; RemoveMaster and RemoveSlave reset them to null when
        /// their last entry goes, and the readers test for null rather than for zero.
        /// </summary>
        private HashSet<MasterLink> masters;
        private HashSet<GenericFunction> slaves;
        /// <summary>
        /// When set and not suspended, the slave copies the master's ungrouped value when linked
        /// and again on each ProcessGrouping of the master.
        /// </summary>
        private readonly bool linkUngroupedToMaster;

        /// <summary>
        /// When false, AddMaster logs an error and ignores any master after the first.
        /// </summary>
        private readonly bool allowMultipleMasters;
        public bool AllowMultipleMasters => allowMultipleMasters;

        /// <summary>
        /// While true, the masters are ignored when computing values but the links are kept, so
        /// clearing it restores the grouped output.
        /// </summary>
        private bool suspendAsSlave;
        public bool SuspendAsSlave => suspendAsSlave;
        

        protected MasterSlaveGenericGrouping(GenericFunction genericFunction, bool allowMultipleMasters = true, bool linkUngroupedToMaster = false)
            : base(genericFunction)
        {
            this.allowMultipleMasters = allowMultipleMasters;
            this.linkUngroupedToMaster = linkUngroupedToMaster;
        }

        /// <summary>
        /// Copies under the lock so the caller can iterate while links change on other threads.
        /// </summary>
        public IReadOnlyList<GenericFunction> GetMasterFunctions()
        {
            List<GenericFunction> resultCollection;
            lock (s_groupingLock)
            {
                resultCollection = masters == null
                    ? s_emptyFunctions
                    : masters.Select(link => link.Master).ToList();
            }
            PriroraAssert.Assert(resultCollection != null);
            return resultCollection;
        }

        public IReadOnlyList<GenericFunction> GetSlaveFunctions()
        {
            List<GenericFunction> resultCollection;
            lock (s_groupingLock)
            {
                resultCollection = slaves == null ? s_emptyFunctions : new List<GenericFunction>(slaves);
            }
            PriroraAssert.Assert(resultCollection != null);
            return resultCollection;
        }

        public void AddMaster(GenericFunction newMaster, bool preserveValue = false, bool moreMasterChangesToFollow = false)
        {
            PriroraAssert.Assert(newMaster != null);

            lock (s_groupingLock)
            {
                masters = masters ?? new HashSet<MasterLink>();
                // The refusal returns before any value or link is changed and skips the
                // MasterAdded hook.
                if (!allowMultipleMasters && masters.Count > 0)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Attempt to add grouping master to {0}, but it already has a master and is only allowed one.", GenericFunction);
                    return;
                }
                else
                {
                    ValueEventArgs preGroupingVal;
                    // The reference is the master's current display value, so a relative grouping
                    // starts with zero delta: with the master at -10 and the slave ungrouped at
                    // -5, the slave still shows -5 right after linking.
                    if (preserveValue)
                    {
                        preGroupingVal = newMaster.CurrentDisplayValue;

                        ValueEventArgs requiredUngroupedVal = SlaveUngroupedValueRequiredByGroupChange(GroupingAction.Add,
                            newMaster.CurrentValue, GenericFunction.CurrentUngroupedValue);
                        if (requiredUngroupedVal != null)
                        {
                            GenericFunction.StoreUngroupedValue(requiredUngroupedVal);
                        }
                    }
                    else
                    {
                        // The reference is the master's InitValue, so the master's distance from
                        // it applies at once: with an init of 0 and a current value of -10, an
                        // offset grouping lowers the slave's output by 10.
                        preGroupingVal = newMaster.InitValue;


                        if (linkUngroupedToMaster && !suspendAsSlave)
                        {
                            // The slave takes on the master's ungrouped value.
                            GenericFunction.StoreUngroupedValue(newMaster.CurrentUngroupedValue);
                        }
                        else
                        {
                            // Turn off the offsets, so that the master change causes the outputs to match remotely, and declare a 
                            // show change, so that all of the slaves and the master/slaves of those slaves get the update.  Split 
                            // the vca to ensure the functions have different values and are thus out of sync.
                            GenericFunction.SetUngroupedValue(GenericFunction.InitValue, storeValue: true, FunctionNewValueOrigin.Unknown);
                        }
                    }

                    // The master must also record the slave, or the master's ProcessGrouping would
                    // never reach this function.
                    masters.Add(new MasterLink(preGroupingVal, newMaster));
                    ((MasterSlaveGenericGrouping)newMaster.GenericGrouping).AddSlave(GenericFunction);
                }
            }

            // Ensure that the show value also updates.  
            ProcessGrouping(GenericFunction.CurrentUngroupedValue);

            // Runs after the lock is released and after the display value has been refreshed, so
            // overrides see the new grouped output.
            MasterAdded(newMaster, moreMasterChangesToFollow);
        }

        /// <summary>
        /// A null masterFunction removes every master; otherwise only the links whose master is
        /// that exact object, compared by reference.
        /// </summary>
        public void RemoveMaster(GenericFunction masterFunction = null, bool moreMasterChangesToFollow = false)
        {
            List<MasterLink> removedLinks = new List<MasterLink>();
            lock (s_groupingLock)
            {
                if (masters != null)
                {
                    foreach (MasterLink link in masters)
                    {
                        if ((masterFunction == null) || ReferenceEquals(masterFunction, link.Master))
                        {
                            removedLinks.Add(link);
                        }
                    }
                    // The matching links are gathered first because removing from a HashSet while
                    // enumerating it throws InvalidOperationException.
                    foreach (MasterLink link in removedLinks)
                    {
                        GenericFunction function = link.Master;

                        // A derived class may return a new ungrouped value based on the master's
                        // current value so the output is preserved on removal; null leaves it
                        // unchanged.
                        ValueEventArgs requiredUngroupedVal = SlaveUngroupedValueRequiredByGroupChange(GroupingAction.Remove,
                            function.CurrentValue, GenericFunction.CurrentUngroupedValue);
                        if (requiredUngroupedVal != null)
                        {
                            GenericFunction.StoreUngroupedValue(requiredUngroupedVal);
                        }

                        (function.GenericGrouping as MasterSlaveGenericGrouping).RemoveSlave(GenericFunction);
                        masters.Remove(link);
                    }

                    if (masters.Count == 0)
                    {
                        masters = null;
                    }
                }
            }

            // Ensure that the show value also updates.  
            ProcessGrouping(GenericFunction.CurrentUngroupedValue);

            // The hooks run outside the lock, once per removed link.
            foreach (MasterLink link in removedLinks)
            {
                MasterRemoved(link.Master, moreMasterChangesToFollow);
            }
        }

        protected virtual void MasterAdded(GenericFunction newMaster, bool moreMasterChangesToFollow = false) { }

        protected virtual void MasterRemoved(GenericFunction masterRemoved, bool moreMasterChangesToFollow = false) { }

        /// <summary>
        /// Called only by a slave's AddMaster on its master's grouping; the HashSet ignores a slave
        /// that is already present.
        /// </summary>
        private void AddSlave(GenericFunction slave)
        {
            PriroraAssert.Assert(slave != null);
            slaves = slaves ?? new HashSet<GenericFunction>();
            lock (s_groupingLock)
            {
                slaves.Add(slave);
            }
        }

        private void RemoveSlave(GenericFunction slave)
        {
            PriroraAssert.Assert(slave != null);
            lock (s_groupingLock)
            {
                if (slaves != null)
                {
                    slaves.Remove(slave);
                    if (slaves.Count == 0)
                    {
                        slaves = null;
                    }
                }
            }
        }

        /// <summary>
        /// The display value is recomputed only when the flag actually changes.
        /// </summary>
        public void SetSuspendAsSlave(bool suspend)
        {
            bool wasSuspended = suspendAsSlave;
            lock (s_groupingLock)
            {
                suspendAsSlave = suspend;
            }

            if (suspendAsSlave != wasSuspended)
            {
                ProcessGrouping(GenericFunction.CurrentUngroupedValue);
            }
        }

        /// <summary>
        /// Starts from the wanted display value and strips each master's contribution in turn. With
        /// an offset grouping, a wanted -8, a master now at -10 that was -12 when linked gives -8 -
        /// 2 = -10.
        /// </summary>
        public sealed override ValueEventArgs FindUngroupedVal(ValueEventArgs desiredDisplayVal, bool respectLockout = true)
        {
            PriroraAssert.Assert(desiredDisplayVal != null);
            ValueEventArgs groupedVal = desiredDisplayVal;
            lock (s_groupingLock)
            {
                if ((suspendAsSlave == false) && (masters != null))
                {
                    foreach (MasterLink link in masters)
                    {
                        groupedVal = GetUngroupedValue(link.Master.CurrentDisplayValue, link.MasterDisplayValWhenGrouped,
                            groupedVal, respectLockout);
                        // Null means a master's lockout forbids the move, and the whole result
                        // stays null for the caller.
                        if (groupedVal == null)
                        {
                            break;
                        }
                    }
                }
            }
            return groupedVal;
        }

        /// <summary>
        /// Adds each master's contribution to the ungrouped value: a slave ungrouped at -5, with a
        /// master now at -10 that was -12 when linked, shows -5 + 2 = -3 under an offset grouping.
        /// </summary>
        public sealed override void ProcessGrouping(ValueEventArgs ungroupedVal)
        {
            ValueEventArgs displayVal = ungroupedVal;
            lock (s_groupingLock)
            {
                if ((suspendAsSlave == false) && (masters != null))
                {
                    foreach (MasterLink link in masters)
                    {
                        displayVal = GetDisplayValue(link.Master.CurrentDisplayValue, link.MasterDisplayValWhenGrouped, displayVal);
                    }
                }
            }

            // Applied outside the lock, before the slaves are updated.
            GenericFunction.ApplyDisplayValue(displayVal);

            GenericFunction[] slaveFunctions = null;

            lock (s_groupingLock)
            {
                if (slaves != null)
                {
                    foreach (GenericFunction function in slaves)
                    {
                        var slaveGrouping = (MasterSlaveGenericGrouping)function.GenericGrouping;
                        if (slaveGrouping.linkUngroupedToMaster && !slaveGrouping.suspendAsSlave)
                        {
                            function.StoreUngroupedValue(ungroupedVal);
                        }

                        // For a slave whose control is touched or that asks for auto-null, its
                        // present display value is converted back into an ungrouped value,
                        // ignoring lockout, and stored so that its following ProcessGrouping
                        // reproduces that display value rather than following the master.
                        if (function.AssignedControlTouched || (function as ICanRequestAutoNullAsSlave)?.AutoNullToCancelMasterChanges == true)
                        {
                            if ((!slaveGrouping.linkUngroupedToMaster && !slaveGrouping.suspendAsSlave))
                            {
                                ValueEventArgs slaveDisplayVal = function.CurrentDisplayValue;
                                ValueEventArgs slaveUngroupedVal = slaveGrouping.FindUngroupedVal(slaveDisplayVal, respectLockout: false);
                                if (slaveUngroupedVal != null)
                                {
                                    function.StoreUngroupedValue(slaveUngroupedVal);
                                }
                            }
                        }
                    }
                    // A snapshot is taken so the recursive calls below can run without holding the
                    // lock.
                    slaveFunctions = slaves.ToArray();
                }
            }

            if (slaveFunctions != null)
            {
                foreach (GenericFunction function in slaveFunctions)
                {
                    // Each slave recomputes from its own ungrouped value, which carries the update
                    // down to its own slaves.
                    function.GenericGrouping.ProcessGrouping(function.CurrentUngroupedValue);
                }
            }
        }

        /// <summary>
        /// Walks up the master chain: each master's undisplayed contribution is added by
        /// AddUndisplayedVcaOffset, then that master's own masters are applied to the result.
        /// </summary>
        public sealed override ValueEventArgs ApplyUndisplayedVcaGrouping(ValueEventArgs displayVal)
        {
            ValueEventArgs undeployedVca = displayVal;
            lock (s_groupingLock)
            {
                if ((suspendAsSlave == false) && (masters != null))
                {
                    foreach (MasterLink link in masters)
                    {
                        GenericFunction function = link.Master;
                        ValueEventArgs undeployedVcaOffset = AddUndisplayedVcaOffset(function, undeployedVca);
                        undeployedVca = function.GenericGrouping.ApplyUndisplayedVcaGrouping(undeployedVcaOffset);
                    }
                }
            }
            return undeployedVca;
        }
        
        #region Interface provided to ReferenceDesigner plug-ins

        /// <summary>
        /// The grouping can only be replaced when the function has no grouping links at all.
        /// </summary>
        internal override bool CanBeReplaced()
        {
            return GetMasterFunctions().Count == 0 && GetSlaveFunctions().Count == 0;
        }

        internal override void ReplacePrevious(GenericGrouping other)
        {
            // Only the suspend flag is carried over, and only when the previous grouping is also
            // master/slave.
            if (((other as MasterSlaveGenericGrouping)?.SuspendAsSlave).HasValue)
            {
                SetSuspendAsSlave(((MasterSlaveGenericGrouping)other).SuspendAsSlave);
            }
        }

        #endregion

        // Allows overrides to track masters.
        public enum GroupingAction { Add, Remove }

        /// <summary>
        /// May return null to signal that the master's lockout blocks the slave; FindUngroupedVal
        /// then stops.
        /// </summary>
        protected abstract ValueEventArgs GetUngroupedValue(ValueEventArgs masterDisplayVal,
            ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs desiredDisplayVal, bool respectLockout);

        /// <summary>
        /// Receives the value accumulated from the masters already processed, so contributions
        /// chain in sequence.
        /// </summary>
        protected abstract ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal,
            ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs preGroupingVal);

        /// <summary>
        /// Allows overrides to track masters that require redundant VCAs.
        /// </summary>
        protected virtual ValueEventArgs AddUndisplayedVcaOffset(GenericFunction masterGenericFunction, ValueEventArgs displayVal) =>
            displayVal;

        /// <summary>
        /// The default null leaves the slave's ungrouped value unchanged on add and remove.
        /// </summary>
        protected virtual ValueEventArgs SlaveUngroupedValueRequiredByGroupChange(GroupingAction action,
            ValueEventArgs masterVal, ValueEventArgs slaveUngroupedVal) => null;

        /// <summary>
        /// Pairs a master with the display value used as its reference; both are fixed once the
        /// link is made.
        /// </summary>
        private class MasterLink
        {
            private readonly ValueEventArgs masterDisplayValWhenGrouped;
            private readonly GenericFunction master;

            public MasterLink(ValueEventArgs masterDisplayValWhenGrouped, GenericFunction master)
            {
                this.masterDisplayValWhenGrouped = masterDisplayValWhenGrouped;
                this.master = master;
            }

            public ValueEventArgs MasterDisplayValWhenGrouped => masterDisplayValWhenGrouped;
            public GenericFunction Master => master;
        }                       
    }
}
