using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UtilsLib;

namespace EventManagement
{
    /// <summary>
    ///     A concrete implementation of EventDestination that can tie into an AFV Trigger Assigner.
    /// </summary>
    internal class AfvEventDestinationHost : EventDestinationHost
    {
        /// <summary>
        /// Also used as the prefix of each control id, so a registration reads as this type name
        /// followed by the regular index.
        /// </summary>
        private const string TypeName = "AfvEventDestinationHost";
        protected AssignerRegularity Regularity;
        protected Dictionary<NetworkFunctionId, EventAssignerControl> DestinationIndex = new Dictionary<NetworkFunctionId, EventAssignerControl>();
        protected int Index;
        private bool inverted;

        public AfvEventDestinationHost(int eventRoutingId, int parentRoutingId,
        PRIRORA.Severity.SeverityTraceSource traceSource) :
        base(eventRoutingId, parentRoutingId, traceSource)
        {
        // The viewer is a process-wide singleton, so this subscription keeps the host alive until
        // PrepareForDeletion removes it.
        PathNumMapViewer.TheViewer.MapChanged += this.MapChangeHandler;
        }

        protected override string DebugTracableTypeName
        {
            get { return TypeName; }
        }

        /// <summary>
        ///     The regularity of the point destination going to be used.
        /// </summary>
        public AssignerRegularity UiRegularity
        {
            get { return Regularity; }
        }

        /// <summary>
        ///     The assigner-based index of the indexd afv point going to be used.
        /// </summary>
        public int UiIndex
        {
            get { return Index; }
        }

        /// <summary>
        ///     When destroying the destination eventhost, unregister from the path number map viewer.
        /// </summary>
        public override void PrepareForDeletion()
        {
        base.PrepareForDeletion();
        PathNumMapViewer.TheViewer.MapChanged -= this.MapChangeHandler;
        }

        /// <summary>
        ///     Test to see whether the regularity and index still map to a displayed path number.
        /// </summary>
        /// <returns> this instance test memory </returns>
        private bool TestMemory()
        {
        // The viewer returns -1 when the regularity and index have no displayed path number, so
        // any other value counts as still mapped.
        return PathNumMapViewer.TheViewer.GetDisplayNumber(this.Regularity, this.Index) != -1;
        }

        /// <summary>
        /// Handles a change of the path number map and updates the eventhost when its point is no longer mapped.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The <see cref="AssignerRegularityEventArgs"/> instance containing the event data. </param>
        private void MapChangeHandler(object sender, AssignerRegularityEventArgs e)
        {
        // Only changes to this host's own regularity matter, and only when the point has just
        // become unmapped; a still-mapped point needs no rebuild.
        if (e.Regularity == this.Regularity && !this.TestMemory())
        {
            this.UpdateIfAllowed();
            // Asks the event manager to refresh the selected module, so the settings view shows
            // the reset destination.
            Singleton<EventManager>.Instance.RequestUpdateSelectedModule(this.m_eventRoutingId, this.m_parentRoutingId);
        }
        }

        /// <summary>
        ///     Request the creation of routing registrations on the assigner based on the parameters given to this class.
        /// </summary>
        protected override void Update()
        {
            // Registrations from the previous destination are released first; otherwise the
            // DestinationIndex.Add below would meet a duplicate key and throw.
            Destroy();
            base.Update();

            // reset the regularity and index if they are no longer mapped.
            if (!TestMemory())
        {
            // An unmapped point is cleared to None and 0, so the next save stores no destination
            // instead of a stale one.
            this.Regularity = AssignerRegularity.None;
            this.Index = 0;
        }
            // Indices below the regularity's minimum are rejected, so an index of 0 after a reset
            // never reaches the assigner.
            if (Regularity != AssignerRegularity.None && Index >= Regularity.Min())
            {
                // Loops over a one-element array, so exactly one registration is made, for Index.
                foreach (int index in new[] { Index })
                {
                    var assignableControlDefinition = new NetworkFunctionId("AFVFire", Regularity, index, 0, AssignerFunctionLocation.Destination);

                    EventAssignerControl eventAssignerControl =
                        new EventAssignerControl(new ControlId(TypeName + index, AssignerRegularity.Any, m_eventRoutingId, m_parentRoutingId));
                    PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(eventAssignerControl, assignableControlDefinition, AssignerFunctionLocation.Destination);

                    //store an index of the names so we can activate them later.
                    DestinationIndex.Add(assignableControlDefinition, eventAssignerControl);
                }
            }
        }

        /// <summary>
        ///     Release the memory the Assigner is taking up for this instance.
        /// </summary>
        public override void Destroy()
        {
            foreach (EventAssignerControl destination in DestinationIndex.Values)
            {
                destination.PrepareForDestroy();
            }

            // Clearing after PrepareForDestroy leaves the dictionary empty, so a second Destroy or
            // a later Update starts clean.
            DestinationIndex.Clear();

            base.Destroy();
        }

        /// <summary>
        ///     Update the regularity and index, and request an update of the instance.
        /// </summary>
        /// <param name="regularity"> The regularity. </param>
        /// <param name="index"> The index. </param>
        public void SetDestination(AssignerRegularity regularity, int index)
        {
            // Assigning an unchanged destination skips the rebuild, so the assigner registrations
            // are left as they are.
            if (Regularity != regularity || Index != index)
            {
                Index = index;
                Regularity = regularity;
                UpdateIfAllowed();
            }
        }

        /// <summary>
        ///     Configures the from memento.
        /// </summary>
        /// <param name="memento"> The memento. </param>
        /// <param name="owner"> The owner. </param>
        public override void ConfigureFromMemento(EventModuleHostMemento memento, Event owner)
        {
            var destinationMemento = memento as AfvEventDestinationHostMemento;

            if (destinationMemento != null)
            {
                // Set before SetDestination, so the inversion is already current when the update
                // runs; inversion alone never triggers an update.
                inverted = destinationMemento.Inverted;
                SetDestination(destinationMemento.Regularity, destinationMemento.Index);
            }
        }

        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            base.ConfigureFromEventArgs(args, owner);

            var destinationArgs = args as AfvEventDestinationSettingsValueEventArgs;

            if (destinationArgs != null)
            {
                inverted = destinationArgs.Inverted;
                // Regular carries the index in the settings args.
                SetDestination(destinationArgs.Regularity, destinationArgs.Regular);
            }
        }

        /// <summary>
        ///     Create a new memento object that happens to be of this <see cref="EventModuleHost" />'s type.
        /// </summary>
        /// <returns> An instance of this <see cref="EventModuleHost" /> type of memento. </returns>
        public override EventModuleHostMemento CreateMemento()
        {
            return new AfvEventDestinationHostMemento(m_eventRoutingId, m_parentRoutingId, Regularity, Index, inverted);
        }

        /// <summary>
        ///     Build a new <see cref="NetworkTypes.Events.EventModuleSettingsValueEventArgs" /> based on the current
        ///     setting of the <see cref="EventModuleHost" />.
        /// </summary>
        /// <returns> A derived object of the most appropriate settings type for this modules type. </returns>
        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new AfvEventDestinationSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled,
                CurrentStatusBool, Regularity, Index, inverted);
        }

        /// <summary>
        ///     Create a new <see cref="NetworkTypes.Events.EventModuleSettingsValueEventArgs" /> configured for a clean
        ///     duplicate. All settings that don't make sense when duplicating should be kept to the default, while other settings
        ///     should be set to the current value.
        /// </summary>
        /// <returns> A derived object of the most appropriate settings type for this modules type. </returns>
        public override EventModuleSettingsValueEventArgs CollateEventArgsForDuplication()
        {
            // A duplicate gets regularity 0 and index 0 but keeps enabled state, status and
            // inversion.
            return new AfvEventDestinationSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled,
                CurrentStatusBool, 0, 0, inverted);
        }

        /// <summary>
        ///     Switch the assigned AFV points on or off according to the current status.
        /// </summary>
        /// <param name="forceStatusArgs">The status to use instead of the current one.</param>
        protected override void Fire(EventArgs forceStatusArgs = null)
        {
            var args = (forceStatusArgs ?? CurrentStatus) as BoolValueEventArgs;

            if (args != null)
            {
                bool onState = args.BoolValue;

                // With inversion, a true event state switches the points off and a false one
                // switches them on.
                if (inverted)
                    onState = !onState;

                foreach (var assignableControlDefinition in DestinationIndex)
                {
                    // Each point gets the state followed by Release, so it sees a complete press.
                    assignableControlDefinition.Value.Send(onState ? (ValueEventArgs)SwitchValueEventArgs.On : SwitchValueEventArgs.Off);
                    assignableControlDefinition.Value.Send(SwitchValueEventArgs.Release);
                }
            }
        }

        /// <summary>
        ///     Memento for <see cref="AfvEventDestinationHost" />.
        /// </summary>
        [Serializable]
        [ProtoBuf.ProtoContract]
        public class AfvEventDestinationHostMemento : EventDestinationHostMemento
        {
            [ProtoBuf.ProtoMember(1)]
            private readonly AssignerRegularity regularity;

            [ProtoBuf.ProtoMember(2)]
            private readonly int index;

            [ProtoBuf.ProtoMember(3)]
            private readonly bool inverted;

            /// <summary>
            ///     Initializes a new instance of the <see cref="AfvEventDestinationHostMemento" /> class for serialization.
            /// </summary>
            public AfvEventDestinationHostMemento()
            {
            }

            /// <summary>
            ///     Initializes a new instance of the <see cref="AfvEventDestinationHostMemento" /> class.
            /// </summary>
            /// <param name="eventRoutingId">The current routing identifier.</param>
            /// <param name="parentRoutingId">The destination routing identifier.</param>
            /// <param name="regularity">The regularity.</param>
            /// <param name="index">The index.</param>
            /// <param name="inverted">if set to <c>true</c> [inverted].</param>
            public AfvEventDestinationHostMemento(int eventRoutingId, int parentRoutingId, AssignerRegularity regularity, int index, bool inverted)
            : base(eventRoutingId, parentRoutingId)
            {
                this.regularity = regularity;
                this.index = index;
                this.inverted = inverted;
            }

            /// <summary>
            ///     Gets the regularity.
            /// </summary>
            /// <value> The regularity. </value>
            public AssignerRegularity Regularity
            {
                get { return regularity;}
            }

            /// <summary>
            ///     Gets the index.
            /// </summary>
            /// <value> The index. </value>
            public int Index
            {
                get
                {
                    return index;
                }
            }

            /// <summary>
            ///     Gets a value indicating whether this <see cref="AfvEventDestinationHostMemento" /> is inverted.
            /// </summary>
            /// <value> <c>true</c> if inverted; otherwise, <c>false</c> . </value>
            public bool Inverted
            {
                get
                {
                    return inverted;
                }
            }
        }
    }
}
