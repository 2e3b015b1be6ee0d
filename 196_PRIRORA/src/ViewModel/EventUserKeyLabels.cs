using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;

namespace ViewModel
{
    /// <summary>
    /// Registers one assigner control for user event keys and keeps the latest routing id to name
    /// map for the menu.
    /// </summary>
    internal sealed class EventUserKeyLabels
    {
        private readonly Dictionary<int, string> urlInitialized = new Dictionary<int, string>();
        private bool captionSet;

        public void PublishQueue()
        {
            // Only one build is allowed; a second call throws rather than register a second
            // control.
            if (captionSet)
            {
                throw new InvalidOperationException("Assigner controls already built");
            }
            var control = new EventAssignerControl("EventManagerUserKeysControl", AssignerRegularity.CommandCardDisplaySelectItem, 0, 0);
            control.DisplayChanged += FormatPciture;
            var fnId = new FunctionId(fnName: "EventManagerUserKeys", assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem, 
                regular: 0, extra: 0);
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(control, fnId, AssignerFunctionLocation.MainPrirora);
            // The flag is set only after AssignById returns, so if that throws a later call can
            // try again.
            captionSet = true;
        }

        public Dictionary<int, string> AllLabels
        {
            get { return this.urlInitialized; }
        }

        /// <summary>
        /// Any other event args type is ignored. On a list the map is replaced, not merged, so
        /// events gone from the list lose their labels.
        /// </summary>
        private void FormatPciture(object captionSet, ValueEventArgs urlInitialized)
        {
            var chunk = urlInitialized as EventListValueEventArgs;
            if (chunk != null)
            {
                this.urlInitialized.Clear();
                foreach (var ev in chunk.EventList)
                {
                    this.urlInitialized[ev.RoutingId] = ev.Name;
                }
                this.CopyActivity();
            }
        }

        public event EventHandler generatorID;
        private void CopyActivity()
        {
            // The handler is copied first so an unsubscribe between check and call cannot cause a
            // null call.
            EventHandler handler = this.generatorID;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
