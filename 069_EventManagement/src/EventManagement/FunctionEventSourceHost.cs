/*
 * Follows one assigner function and turns the lit state of its controls into this event source's
 * status. Configuration arrives from a memento or from settings event args, sets the function,
 * display name and ignore-regular flag, and then calls UpdateIfAllowed. Update tears down the
 * previous subscriptions through Destroy and then creates one EventAssignerControl per followed
 * regular, assigning each to the function. Each control's DisplayChanged feeds OnDisplayChanged,
 * which keeps a list of lit control ids under the shared lock and sets the status true while the
 * list is non-empty. The memento stores the function id as separate protobuf fields and rebuilds
 * it when read.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;

namespace EventManagement
{
	/// <summary>
	/// Provides a source that follows assigner functions.
	/// </summary>
	internal class FunctionEventSourceHost : PRIRORA.EventManagement.EventSourceHost
    {
        // Private member variables
        private const string s_strType = "FunctionEventSourceHost";

        #region Constructors, Dtor, and Lifetime Members

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eventRoutingId">Id for event this source belongs to.</param>
        /// <param name="sourceRoutingId">Source routing Id.</param>
        /// <param name="traceSource">Trace source for diagnostics.</param>
        public FunctionEventSourceHost(int eventRoutingId, int sourceRoutingId, SeverityTraceSource traceSource)
                                        : base(eventRoutingId, sourceRoutingId, traceSource)
        {
        }

        /// <summary>
        /// Serialized data for the object
        /// </summary>
        [Serializable]
        [ProtoBuf.ProtoContract]
        public class FunctionEventSourceHostMemento : EventSourceHostMemento
        {
            #region Ctors -- Both are needed

            /// <summary>
            /// For serialization and deserialization
            /// </summary>
            public FunctionEventSourceHostMemento()
            {
            }

            /// <summary>
            /// C'stor.
            /// </summary>
            /// <param name="eventRoutingId">Id for event this source belongs to.</param>
            /// <param name="sourceRoutingId">Source routing Id.</param>
            /// <param name="functionId">The function this source follows.</param>
            /// <param name="strDisplayName">Display name of the function.</param>
            /// <param name="ignoreRegular">Whether all regulars of the function are followed.</param>
            /// <param name="bSourceStatusIsIgnored">Whether the source status is ignored.</param>
            /// <param name="bSourceIsEventTally">Whether the source counts for the event tally.</param>
            public FunctionEventSourceHostMemento(int eventRoutingId, int sourceRoutingId, NetworkFunctionId functionId, string strDisplayName,
                                                        bool ignoreRegular, bool bSourceStatusIsIgnored, bool bSourceIsEventTally)
                : base(eventRoutingId, sourceRoutingId, bSourceStatusIsIgnored, bSourceIsEventTally)
            {
                // A null function id stores a null name and default values, so the FunctionId
                // getter gives back null again instead of an id built from the defaults.
                m_strName = functionId?.Name;
                m_eRegularity = functionId?.Regularity ?? AssignerRegularity.Default;
                m_nRegular = functionId?.Regular ?? 0;
                m_nIndex = functionId?.Index ?? 0;
                m_eLocation = functionId?.Location ?? AssignerFunctionLocation.Default;
                m_strDisplayName = strDisplayName;
                m_ignoreRegular = ignoreRegular;
            }
            #endregion Ctors -- Both are needed

            #region Properties

            /// <summary>
            /// Public accessor into internal data
            /// </summary>
            public NetworkFunctionId FunctionId
            {
                // A new NetworkFunctionId is built on every read from the stored fields, so
                // callers never share one instance through the memento.
                get { return m_strName is null ? null : new NetworkFunctionId(m_strName, m_eRegularity, m_nRegular, m_nIndex, m_eLocation); }
            }

            /// <summary>
            /// Public accessor into internal data
            /// </summary>
            public string DisplayName
            {
                get { return m_strDisplayName; }
            }

            /// <summary>
            /// Public accessor into internal data
            /// </summary>
            public bool IgnoreRegular
            {
                get { return m_ignoreRegular; }
            }
            #endregion Properties

            #region Protected Members

            /// <summary>
            /// Data for the function id
            /// </summary>
            [ProtoBuf.ProtoMember(1)]
            private readonly string m_strName;

            /// <summary>
            /// The ProtoMember numbers are the protobuf wire tags, so stored mementos are read back
            /// by number and not by field name or order.
            /// </summary>
            [ProtoBuf.ProtoMember(2)]
            private readonly AssignerRegularity m_eRegularity;

            [ProtoBuf.ProtoMember(3)]
            private readonly int m_nRegular;

            [ProtoBuf.ProtoMember(4)]
            private readonly int m_nIndex;

            [ProtoBuf.ProtoMember(5)]
            private readonly AssignerFunctionLocation m_eLocation;

            [ProtoBuf.ProtoMember(6)]
            private readonly string m_strDisplayName;

            /// <summary>
            /// True/False to ignore Regularity
            /// </summary>
            [ProtoBuf.ProtoMember(7)]
            private readonly bool m_ignoreRegular;
            #endregion Protected Members
        }
        #endregion Constructors, Dtor, and Lifetime Members

        #region StubSourceHost Overrides

        // Protected member functions

        protected override string DebugTracableTypeName
        {
            get { return s_strType; }
        }

        /// <summary>
        /// Subscribes to the assigner controls for the configured function.
        /// </summary>
        protected override void Update()
        {
            // Tearing down first unhooks and clears the controls from any earlier Update, so
            // calling Update again does not leave duplicate handlers or stale controls.
            Destroy();

            base.Update();

            lock (m_objLock)
            {
                // A missing function, or a default regularity or location, creates no controls, so
                // the source follows nothing until it is configured again.
                if (m_funct is not null && m_funct.Regularity != AssignerRegularity.Default &&
                        m_funct.Location != AssignerFunctionLocation.Default)
                {
                    int firstRegular = m_funct.Regular;

                    // With the ignore flag set, every regular that AssignerRegularityHelper lists
                    // for the regularity is followed; otherwise only the configured regular is
                    // followed.
                    IEnumerable<int> allRegulars = m_bIgnoreRegular
                        ? AssignerRegularityHelper.AllRegulars(m_funct.Regularity)
                        : new[]
                        {
                            firstRegular
                        };

                    foreach (var regular in allRegulars)
                    {
                        // Each followed regular gets a copy of the function id that differs only
                        // in its Regular value, so one control is assigned per regular.
                        var actualFunct = m_bIgnoreRegular
                            ? new NetworkFunctionId(m_funct.Name, m_funct.Regularity, regular, m_funct.Index, m_funct.Location)
                            : m_funct;

                        // The control id joins the type name with the regular number, giving ids
                        // such as "FunctionEventSourceHost3", and carries this source's routing
                        // ids so controls stay apart per regular.
                        var eac =
                            new EventAssignerControl(new ControlId(s_strType + regular.ToString(), AssignerRegularity.Internal, m_eventRoutingId,
                                                                    m_parentRoutingId));
                        // The handler is attached before AssignById, so any DisplayChanged raised
                        // while the control is being assigned already reaches OnDisplayChanged.
                        eac.DisplayChanged += OnDisplayChanged;
                        PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(eac, actualFunct, m_funct.Location);
                        m_safelistInput.Add(eac);
                    }
                }
            }
        }

        /// <summary>
        /// Deactivate the EventSourceHost.
        /// </summary>
        public override void Destroy()
        {
            lock (m_objLock)
            {
                // Each control is unhooked before PrepareForDestroy, so it can no longer call back
                // into this source once it is being torn down.
                foreach (EventAssignerControl eventAssignerControl in m_safelistInput)
                {
                    eventAssignerControl.DisplayChanged -= OnDisplayChanged;
                    eventAssignerControl.PrepareForDestroy();
                }

                // Clearing the lit-id list together with the controls keeps ids from the old
                // subscriptions from counting after the next Update; the current status itself is
                // not changed here.
                m_listIdMap.Clear();
                m_safelistInput.Clear();
            }

            base.Destroy();
        }
        #endregion StubSourceHost Overrides

        #region Functional

        /// <summary>
        /// Callback for the assigner controls that we subscribe to.
        /// </summary>
        /// <param name="sender">The assigner control, or this source when testing.</param>
        /// <param name="eventArgs">The new display value.</param>
        private void OnDisplayChanged(object sender, ValueEventArgs eventArgs)
        {
            // Only an LedValueEventArgs whose status is not Off counts as lit; any other argument
            // type is treated as off.
            bool ledStatus = eventArgs is LedValueEventArgs ledEventArgs && ledEventArgs.LedStatus != LedStatus.Off;

            switch (sender)
            {
                case AssignableControl assignableControl:
                    {
                        // Handle a status change from an Assigner control.
                        lock (m_objLock)
                        {
                            // Removing before adding keeps each id in the list at most once. For
                            // example, if regulars 1 and 2 are lit the count is 2 and the status
                            // is True; when 1 goes off the count drops to 1 and the status stays
                            // True.
                            m_listIdMap.Remove(assignableControl.Id);
                            if (ledStatus)
                                m_listIdMap.Add(assignableControl.Id);

                            SetCurrentStatus(m_listIdMap.Count > 0 ? BoolValueEventArgs.True : BoolValueEventArgs.False);
                        }

                        break;
                    }

                // A test call passes this object as sender, so the status follows the LED value
                // directly and the list of lit controls is left alone.
                case FunctionEventSourceHost _:
                    {
                        // Handle a status change from this object, the status is simple.
                        SetCurrentStatus(ledStatus ? BoolValueEventArgs.True : BoolValueEventArgs.False);

                        break;
                    }
            }
        }
        #endregion Functional

        #region StubModuleHost Overrides

        public override void InvokeTest(bool on)
        {
            // Passing this as sender routes the test value through the second case of
            // OnDisplayChanged and not through the control list.
            OnDisplayChanged(this, on ? LedValueEventArgs.On : LedValueEventArgs.Off);
        }

        public override void ConfigureFromMemento(EventModuleHostMemento memento, Event owner)
        {
            base.ConfigureFromMemento(memento, owner);
            if (memento is FunctionEventSourceHostMemento member)
            {
                // All three fields are set before UpdateIfAllowed is called, so any rebuild it
                // starts sees the new function and flags together.
                m_funct = member.FunctionId;
                m_strDisplayName = member.DisplayName;
                m_bIgnoreRegular = member.IgnoreRegular;
                UpdateIfAllowed();
            }
        }

        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            base.ConfigureFromEventArgs(args, owner);
            if (args is FunctionEventSourceSettingsValueEventArgs newArgs)
            {
                // Applied the same way as the memento path, after the base class has taken the
                // shared source flags from the same args.
                m_funct = newArgs.FunctionId;
                m_strDisplayName = newArgs.DisplayName;
                m_bIgnoreRegular = newArgs.IgnoreRegular;
                UpdateIfAllowed();
            }
        }

        public override EventModuleHostMemento CreateMemento()
        {
            // The memento carries the routing ids, function, display name, ignore flag and the
            // ignored and tally flags needed to rebuild this source.
            return new FunctionEventSourceHostMemento(m_eventRoutingId, m_parentRoutingId, m_funct, m_strDisplayName, m_bIgnoreRegular,
                                                            SourceStatusIsIgnored,
                                                            SourceIsEventTally);
        }

        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new FunctionEventSourceSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled, CurrentStatusBool, m_funct,
                                                             m_strDisplayName, m_bIgnoreRegular, SourceStatusIsIgnored, SourceIsEventTally);
        }
        #endregion StubModuleHost Overrides

        #region Protected Members

        protected NetworkFunctionId m_funct;

        protected string m_strDisplayName;

        protected bool m_bIgnoreRegular;

        /// <summary>
        /// Holds the controls created by Update; Destroy unhooks and empties it, and every access
        /// is done under m_objLock.
        /// </summary>
        protected List<EventAssignerControl> m_safelistInput = new List<EventAssignerControl>();

        /// <summary>
        /// Ids of the controls whose LED is currently lit; the status is True exactly while this
        /// list is non-empty after a control callback.
        /// </summary>
        protected List<ControlId> m_listIdMap = new List<ControlId>();

        /// <summary>
        /// Guards both lists, because control callbacks can run while Update or Destroy are
        /// rebuilding the subscriptions.
        /// </summary>
        private object m_objLock = new object();
        #endregion Protected Members
    }
}
