/*
 * Records, for each effects rack type, which regulars have been reported for two rack-object
 * regularities. It raises an event the first time each combination of type, regularity and regular
 * comes through EnsureRackObjectBuilt. RegisterCallbackWhenRackObjectUsedForFirstTime subscribes a
 * callback and replays every combination recorded so far to that callback alone, so a late
 * subscriber still sees earlier first uses. Each rack type's sets are guarded by their own lock.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.Severity;

namespace PRIRORA.GraphicsAssignerLib.GroupHelpers
{
    public class InsertRackObjectBuilder
    {
        private readonly Dictionary<EffectsRackType, RackObjectsProcessed> racks;
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("InsertRackObjectBuilder");

        public InsertRackObjectBuilder() {
            racks = new Dictionary<EffectsRackType, RackObjectsProcessed>();
            // Every enum value except EffectsRackNone gets a tracker, so any defined type other
            // than none can be looked up in EnsureRackObjectBuilt.
            foreach (EffectsRackType effectsRackType in Enum.GetValues(typeof(EffectsRackType))) {
                if (effectsRackType != EffectsRackType.EffectsRackNone) {
                    racks[effectsRackType] = new RackObjectsProcessed();
                }
            }
        }

        /// <summary>
        /// Event data carrying the rack type along with the reported regularity and regular.
        /// </summary>
        public class InsertRackObjectBuilderEventArgs : RegularityRegularValueEventArgs
        {
            private readonly EffectsRackType rackType;

            public InsertRackObjectBuilderEventArgs(EffectsRackType rackType, AssignerRegularity regularity, int regular) : base(regularity, regular)
            {
                this.rackType = rackType;
            }

            public EffectsRackType RackType => rackType;
        }

        private class RackObjectsProcessed
        {
            private readonly object syncRoot = new object();
            /// <summary>
            /// Regulars seen for AllRackObjectCommandsProcessed and for AllRackObjectLedsReceived;
            /// the two sets are independent.
            /// </summary>
            private readonly HashSet<int> commandsProcessed = new HashSet<int>();
            private readonly HashSet<int> ledsReceived = new HashSet<int>();

            /// <summary>
            /// Returns a copy taken under the lock, so callers can iterate it while FirstCall adds
            /// entries.
            /// </summary>
            public int[] GetCommandsProcessed() {
                lock (syncRoot) {
                    return commandsProcessed.ToArray();
                }
            }

            public int[] GetLedsReceived() {
                lock (syncRoot) {
                    return ledsReceived.ToArray();
                }
            }

            /// <summary>
            /// Returns true only when the regular is not yet in that regularity's set: e.g.
            /// (CommandsProcessed, 4) returns true once and then false, while (LedsReceived, 4) is
            /// still true on its first call. Any other regularity is traced and returns false, so
            /// no event is raised for it.
            /// </summary>
            public bool FirstCall(AssignerRegularity regularity, int regular)
            {
                lock (this.syncRoot) {
                    switch (regularity) {
                        case AssignerRegularity.AllRackObjectCommandsProcessed:
                            return this.commandsProcessed.Add(regular);

                        case AssignerRegularity.AllRackObjectLedsReceived:
                            return ledsReceived.Add(regular);

                        default:
                            Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                                "RackObjectsProcessed.FirstCall called with unsupported Regularity {0}", regularity);
                            return false;
                    }
                }
            }
        }

        private event EventHandler<InsertRackObjectBuilderEventArgs> rackObjectUsedForFirstTime;

        public void RegisterCallbackWhenRackObjectUsedForFirstTime(EventHandler<InsertRackObjectBuilderEventArgs> callback)
        {
            // The callback is added before the replay, so it gets both the recorded combinations
            // and later first uses.
            this.rackObjectUsedForFirstTime += callback;
            foreach (KeyValuePair<EffectsRackType, RackObjectsProcessed> rackEntry in racks) {
                foreach (int commandsProcessedArms in rackEntry.Value.GetCommandsProcessed()) {
                    callback.Invoke(this, new InsertRackObjectBuilderEventArgs(rackEntry.Key,
                        AssignerRegularity.AllRackObjectCommandsProcessed, commandsProcessedArms));
                }

                foreach (int ledsProcessedArms in rackEntry.Value.GetLedsReceived()) {
                    callback.Invoke(this, new InsertRackObjectBuilderEventArgs(rackEntry.Key,
                        AssignerRegularity.AllRackObjectLedsReceived, ledsProcessedArms));
                }
            }
        }

        private void OnRackObjectUsedForFirstTime(EffectsRackType rackType, AssignerRegularity regularity, int regular)
        {
            // Reading the event into a local keeps the null check and the invocation on the same
            // delegate.
            var callback = rackObjectUsedForFirstTime;
            if (callback != null) {
                callback(this, new InsertRackObjectBuilderEventArgs(rackType, regularity, regular));
            }
        }

        public void EnsureRackObjectBuilt(EffectsRackType rackType,
            AssignerRegularity rackObjectRegularity, int regular) {
            // EffectsRackNone is skipped before the lookup because it has no tracker.
            if (rackType != EffectsRackType.EffectsRackNone && racks[rackType].FirstCall(rackObjectRegularity, regular)) {
                OnRackObjectUsedForFirstTime(rackType, rackObjectRegularity, regular);
            }
        }

    }
}
