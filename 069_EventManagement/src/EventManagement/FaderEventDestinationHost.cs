/*
 * Routes an event to one or more fader gain functions through the assigner, sending a fixed gain
 * value when the event turns true. Configuration from a memento or settings args writes every
 * field and asks for an update. Update first releases earlier registrations through Destroy, then
 * registers one control per chosen regular and records it in DestinationIndex. Fire walks that
 * dictionary, so only controls from the latest Update receive the gain, and CreateMemento and
 * CollateEventArgs export the same six settings.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;

namespace EventManagement
{
    /// <summary>
    ///     A concrete implementation of EventDestination that can tie into an Fader Trigger Assigner.
    /// </summary>
    internal class FaderEventDestinationHost : EventDestinationHost
    {
        private const string TypeName = "FaderEventDestinationHost";
        /// <summary>
        /// Keyed by function id and cleared in Destroy before each rebuild, since Add throws on a
        /// key that is already present.
        /// </summary>
        protected Dictionary<NetworkFunctionId, EventAssignerControl> DestinationIndex = new Dictionary<NetworkFunctionId, EventAssignerControl>();
        /// <summary>
        /// The gain sent on a true event; it starts at -85 until a memento or settings args set it.
        /// </summary>
        private double gainValue = -85d;
        protected int Index;
        /// <summary>
        /// When true, Update targets every regular of Regularity instead of only Index.
        /// </summary>
        protected bool IgnoreRegularity;
        protected int FaderIndex;
        /// <summary>
        /// Stored and persisted with the other settings; it starts as HardLeft.
        /// </summary>
        protected FaderDestinationOption Option;
        protected AssignerRegularity Regularity;

        public FaderEventDestinationHost(int eventRoutingId, int parentRoutingId,
            PRIRORA.Severity.SeverityTraceSource traceSource)
            : base(eventRoutingId, parentRoutingId, traceSource)
        {
            Option = FaderDestinationOption.HardLeft;
        }

        protected override string DebugTracableTypeName
        {
            get { return TypeName; }
        }

        protected override void Update()
        {
            // Destroy empties DestinationIndex first, so registering the same ids again does not
            // collide.
            Destroy();
            base.Update();

            IEnumerable<int> indices;
            if (!IgnoreRegularity)
            {
                var fromResult = new[] {Index};
            indices = fromResult;
            }
            else {
            // Every regular of the regularity is tried, and the check below still filters them.
            indices = Regularity.AllRegulars();
            }

            foreach (var index in indices)
            {
                // Skips everything when Regularity is None, and skips any index below the
                // regularity's minimum. For example, Index 0 under a regularity whose minimum is 1
                // registers nothing.
                if (Regularity != AssignerRegularity.None && index >= Regularity.Min())
                {
                    // Fader 0 uses the bare name and any other fader appends its one-based number:
                    // FaderIndex 0 gives FaderGain, and FaderIndex 1 gives FaderGain2.
                    var assignableControlDefinition = new NetworkFunctionId($"FaderGain{(FaderIndex != 0 ? (FaderIndex + 1).ToString() : "")}", Regularity,
                        index, 0, AssignerFunctionLocation.Fader);

                    // The control name joins the type name and the regular, for example
                    // FaderEventDestinationHost3 for regular 3, under this event's routing ids.
                    EventAssignerControl eventAssignerControl =
                    new EventAssignerControl(new ControlId(TypeName + index,
                    AssignerRegularity.Any, m_eventRoutingId, m_parentRoutingId));

                    PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(eventAssignerControl, assignableControlDefinition, AssignerFunctionLocation.Fader);

                    //store an index of the names so we can activate them later.
                    DestinationIndex.Add(assignableControlDefinition, eventAssignerControl);
                }
            }
        }

        public override void Destroy()
        {
            // Each control is prepared for destroy before the dictionary drops it, and the base
            // teardown runs last.
            foreach (EventAssignerControl destination in DestinationIndex.Values)
            {
                destination.PrepareForDestroy();
            }

            DestinationIndex.Clear();

            base.Destroy();
        }

        protected override void Fire(EventArgs forceStatusArgs = null)
        {
            var args = (forceStatusArgs ?? CurrentStatus) as BoolValueEventArgs;

            if (args != null)
            {
                //only fire if true.
                if (args.BoolValue)
                {
                    foreach (var assignableControlDefinition in DestinationIndex)
                    {
                        // The same gain goes to every registered control, for example to all
                        // regulars when IgnoreRegularity is set.
                        assignableControlDefinition.Value.Send(new RealValueEventArgs(gainValue));
                    }
                }
            }
        }

        public override void ConfigureFromMemento(EventModuleHostMemento memento, Event owner)
        {
            var destinationMemento = memento as FaderEventDestinationHostMemento;

            if (destinationMemento != null)
            {
                // All six settings are copied before UpdateIfAllowed, so the rebuild sees a
                // consistent set. Nothing checks for unchanged values, so every call asks for a
                // rebuild. The base method is not called.
                Regularity = destinationMemento.Regularity;
                Index = destinationMemento.Index;
                IgnoreRegularity = destinationMemento.IgnoreRegularity;
                FaderIndex = destinationMemento.FaderIndex;
                gainValue = destinationMemento.GainValue;
                Option = destinationMemento.Option;
                UpdateIfAllowed();
            }
        }

        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            // Base settings apply first, then the same six fields as the memento path, with
            // Regular feeding Index and IgnoreRegular feeding IgnoreRegularity.
            base.ConfigureFromEventArgs(args, owner);

            var destinationArgs = args as FaderEventDestinationSettingsValueEventArgs;

            if (destinationArgs != null)
            {
                Regularity = destinationArgs.Regularity;
                Index = destinationArgs.Regular;
                IgnoreRegularity = destinationArgs.IgnoreRegular;
                FaderIndex = destinationArgs.FaderIndex;
                gainValue = destinationArgs.GainValue;
                Option = destinationArgs.Option;
                UpdateIfAllowed();
            }
        }

        public override EventModuleHostMemento CreateMemento()
        {
            return new FaderEventDestinationHostMemento(m_eventRoutingId, m_parentRoutingId, Regularity, Index,
                IgnoreRegularity, FaderIndex, gainValue, Option);
        }

        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new FaderEventDestinationSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled,
                CurrentStatusBool,
                Regularity, Index, IgnoreRegularity, FaderIndex, gainValue, Option);
        }

        [Serializable]
        [ProtoBuf.ProtoContract]
        public class FaderEventDestinationHostMemento : EventDestinationHostMemento
        {
            /// <summary>
            /// Tags 1 to 6 fix each field's place in saved data, so renumbering them would misread
            /// earlier saves.
            /// </summary>
            [ProtoBuf.ProtoMember(1)]
            private readonly AssignerRegularity regularity;

            [ProtoBuf.ProtoMember(2)]
            private readonly int index;

            [ProtoBuf.ProtoMember(3)]
            private readonly bool ignoreRegularity;

            [ProtoBuf.ProtoMember(4)]
            private readonly int faderIndex;

            [ProtoBuf.ProtoMember(5)]
            private readonly double gainValue;

            [ProtoBuf.ProtoMember(6)]
            private readonly FaderDestinationOption option;

            /// <summary>
            /// Lets the serializer create an instance before it fills the readonly fields.
            /// </summary>
            public FaderEventDestinationHostMemento()
            {
            }

            public FaderEventDestinationHostMemento(int eventRoutingId, int parentRoutingId, AssignerRegularity regularity,
                int index, bool ignoreRegularity, int faderIndex, double gainValue,
                FaderDestinationOption option)
                : base(eventRoutingId, parentRoutingId)
            {
                this.regularity = regularity;
                this.index = index;
                this.ignoreRegularity = ignoreRegularity;
                this.faderIndex = faderIndex;
                this.gainValue = gainValue;
                this.option = option;
            }

            public AssignerRegularity Regularity
            {
                get { return regularity; }
            }

            public int Index
            {
                get { return index; }
            }

            public bool IgnoreRegularity
            {
                get { return ignoreRegularity; }
            }

            public int FaderIndex
            {
                get { return faderIndex; }
            }

            public double GainValue
            {
                get { return gainValue; }
            }

        public FaderDestinationOption Option
        {
            get
            {
                return option;
            }
        }
        }
    }
}
