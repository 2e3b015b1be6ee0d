/*
 * A placeholder event destination whose overrides are all empty or return null, so it builds no
 * output, ignores status changes and saves no settings. Its nested memento carries one integer and
 * is registered under protobuf tag 104 of the destination memento base.
 */
using System;
using ProtoBuf;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes.EventManagement.Display;


namespace EventManagement
{
    internal class MenuItemDesignerPluginEventArgs : EventDestinationHost
    {
        [Obsolete("UserKeyTallyEventDestinationHost isn't used anymore")]
        public MenuItemDesignerPluginEventArgs() : base(0,0,null)
        { }

        protected override String DebugTracableTypeName
        {
            get { return "UserKeyTallyEventDestinationHost"; }
        }

        /// <summary>
        /// Build and Update skip their base calls, so even the verbose build and update traces are
        /// not written.
        /// </summary>
        public override void Build()
        {
        }

        protected override void Update()
        {
        }

        protected override void Fire(EventArgs forceStatusArgs = null)
        {
        }

        public override void ConfigureFromMemento(EventModuleHost.EventModuleHostMemento memento, Event owner)
        {
        }

        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
        }

        /// <summary>
        /// This method, CollateEventArgs and CollateEventArgsForDuplication all return null, so
        /// callers get no state from this host.
        /// </summary>
        public override EventModuleHostMemento CreateMemento()
        {
            return null;
        }

        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return null;
        }

        public override EventModuleSettingsValueEventArgs CollateEventArgsForDuplication()
        {
            return null;
        }
        [Serializable]
        [ProtoContract]
        public class RegistryScopePluginEventArgs : EventDestinationHostMemento
        {

            /// <summary>
            /// Protobuf field 1, exposed read-only through PublishContext.
            /// </summary>
            [ProtoMember(1)]
            private readonly Int32 m_userKey;

            public RegistryScopePluginEventArgs()
            {
            }

            public RegistryScopePluginEventArgs(Int32 eventRoutingId, Int32 moduleRoutingId, Int32 userKey) : base(eventRoutingId, moduleRoutingId)
            {
                m_userKey = userKey;
            }

            public Int32 PublishContext
            {
                get { return m_userKey; }
            }
        }
    }
}
