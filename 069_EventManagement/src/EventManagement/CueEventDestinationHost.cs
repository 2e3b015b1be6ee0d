/*
 * Links an event destination to an input action, which is looked up by a cue id and an action
 * index through the event manager's IO action provider. Settings arrive from a memento or settings
 * args and pass through SetDestination, which tears down and re-runs Update only when the ids
 * change. Update caches the looked-up action. Fire triggers the action only when the status is
 * true, and CreateMemento and CollateEventArgs export the same two ids.
 */
using System;
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.UtilsLib;

namespace EventManagement
{
    /// <summary>
    ///     A concrete implementation of EventDestination that links to high-level cuing.
    /// </summary>
    internal class CueEventDestinationHost : EventDestinationHost
    {
        /// <summary>
        /// The cue id and the action index together select the input action, and both start at 0.
        /// </summary>
        protected int CueUniqueId;
        protected int InputActionIndex;
        /// <summary>
        /// Cached by Update; it is null when no provider is set or the lookup finds nothing, and
        /// Fire then does nothing.
        /// </summary>
        protected InputAction InputAction;

        public CueEventDestinationHost(int eventRoutingId, int parentRoutingId, PRIRORA.Severity.SeverityTraceSource traceSource) :
            base(eventRoutingId, parentRoutingId, traceSource)
        {
            CueUniqueId = 0;
            InputActionIndex = 0;
        }

        protected override string DebugTracableTypeName
        {
            get { return "CueInputActionEventDestinationHost"; }
        }

        public int UiCueUniqueId
        {
            get { return CueUniqueId; }
        }

        public int UiInputActionIndex
        {
            get { return InputActionIndex; }
        }

        /// <summary>
        /// Asks the provider on every call and returns null when no provider is registered, so
        /// callers must handle null.
        /// </summary>
        protected InputAction DeviceInputAction()
        {
            if (Singleton<EventManager>.Instance.IOActionProvider != null)
                return Singleton<EventManager>.Instance.IOActionProvider.FindInputAction(CueUniqueId, InputActionIndex);
            else
                return null;
        }

        protected override void Update()
        {
            Destroy();
            base.Update();

            // Runs after Destroy and base.Update, so the cached action matches the current ids.
            InputAction = DeviceInputAction();
        }

        protected override void Fire(EventArgs forceStatusArgs = null)
        {
            if (InputAction != null)
            {
                var onState = false;
                var args = (forceStatusArgs ?? CurrentStatus) as BoolValueEventArgs;
                if (args != null)
                    onState = args.BoolValue;

                // Only a true status triggers the action, and a false or non-bool status returns
                // without firing. The action that fires comes from a fresh lookup, while the
                // cached one only decides whether to try.
                if (onState)
                    DeviceInputAction().Fire(null);
                else
                    return;
            }
        }

        public void SetDestination(int cueUniqueId, int inputActionIndex)
        {
            // Equal ids leave everything as it is, so setting the same values again causes no
            // rebuild.
            if (CueUniqueId != cueUniqueId || InputActionIndex != inputActionIndex)
            {
                Destroy();
                CueUniqueId = cueUniqueId;
                InputActionIndex = inputActionIndex;
                UpdateIfAllowed();
            }
        }

        /// <summary>
        /// Unlike ConfigureFromEventArgs, this does not call base, and mementos of any other type
        /// are ignored.
        /// </summary>
        public override void ConfigureFromMemento(EventModuleHostMemento memento, Event owner)
        {
            var destinationMemento = memento as CueEventDestinationHostMemento;

            if (destinationMemento != null)
            {
                SetDestination(destinationMemento.CueUniqueId, destinationMemento.InputActionIndex);
            }
        }

        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            base.ConfigureFromEventArgs(args, owner);

            var destinationArgs = args as CueEventDestinationSettingsValueEventArgs;

            if (destinationArgs != null)
            {
                SetDestination(destinationArgs.CueUniqueId, destinationArgs.InputActionIndex);
            }
        }

        public override EventModuleHostMemento CreateMemento()
        {
            return new CueEventDestinationHostMemento(m_eventRoutingId, m_parentRoutingId, CueUniqueId,
                InputActionIndex);
        }

        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new CueEventDestinationSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled,
                CurrentStatusBool, CueUniqueId, InputActionIndex);
        }

        public override EventModuleSettingsValueEventArgs CollateEventArgsForDuplication()
        {
            // A duplicate keeps the enabled flag and status but resets both ids to 0, so the copy
            // starts with no target.
            return new CueEventDestinationSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled,
                CurrentStatusBool, 0, 0);
        }

        [Serializable]
        [ProtoBuf.ProtoContract]
        public class CueEventDestinationHostMemento : EventDestinationHostMemento
        {
            /// <summary>
            /// Proto tags 1 and 2 identify the fields in saved data, so renumbering them would
            /// misread earlier saves.
            /// </summary>
            [ProtoBuf.ProtoMember(1)]
            private readonly int cueUniqueId;

            [ProtoBuf.ProtoMember(2)]
            private readonly int inputActionIndex;

            /// <summary>
            /// Lets the serializer create an instance before it fills the readonly fields.
            /// </summary>
            public CueEventDestinationHostMemento()
            {
            }

            public CueEventDestinationHostMemento(int eventRoutingId, int parentRoutingId, int cueUniqueId, int inputActionIndex)
                : base(eventRoutingId, parentRoutingId)
            {
                this.cueUniqueId = cueUniqueId;
                this.inputActionIndex = inputActionIndex;
            }

            public int CueUniqueId
            {
                get { return cueUniqueId; }
            }

            public int InputActionIndex
            {
                get { return inputActionIndex; }
            }
        }
    }
}
