using System;
using System.Diagnostics;
using System.Threading.Tasks;
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.OutputActionLib;
using PRIRORA.UtilsLib;

namespace EventManagement
{
    /// <summary>
    ///  Provides a source that can run Cue Actions
	/// </summary>
	internal class CueOutputActionEventSourceHost : PRIRORA.EventManagement.EventSourceHost
    {
        #region Private member variables
        private static readonly SeverityTraceSource s_traceSource = new SeverityTraceSource("CueOutputActionEventSourceHost");

        /// <summary>
        /// Unique id of the cue.
        /// </summary>
        protected int m_cueUniqueId;

        /// <summary>
        /// Index of the output action within the cue.
        /// </summary>
        protected int m_nOutputActionIndex;

        /// <summary>
        /// The output action this source is attached to.
        /// </summary>
        protected OutputAction m_outputAction;

        private OutputAction.DoFireFn m_delFireCue;
        private readonly Action<int?> m_fireCue;
        #endregion

        #region Constructors, Destructors, and Lifetime Members

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eventRoutingId">Id for event this source belongs to.</param>
        /// <param name="sourceRoutingId">Source routing Id.</param>
        /// <param name="traceSource">Trace source for diagnostics.</param>
        public CueOutputActionEventSourceHost(int eventRoutingId, int sourceRoutingId, SeverityTraceSource traceSource)
            : base(eventRoutingId, sourceRoutingId, traceSource)
        {
            m_cueUniqueId = 0;
            m_nOutputActionIndex = 0;
            m_fireCue = FireCue;
        }


        /// <summary>
        /// Serialized data for the object
        /// </summary>
        [Serializable]
        [ProtoBuf.ProtoContract]
        public class CueOutputActionEventSourceHostMemento : EventSourceHostMemento
        {
            [ProtoBuf.ProtoMember(1)]
            private readonly int m_cueUniqueId;

            [ProtoBuf.ProtoMember(2)]
            private readonly int m_nOutputActionIndex;

            #region CueOutputActionEventSourceHostMemento Ctor

            /// <summary>
            /// Ctor -- for Serialization
            /// </summary>
            public CueOutputActionEventSourceHostMemento()
            {
            }

            /// <summary>
            /// Ctor
            /// </summary>
            /// <param name="eventRoutingId">Id for event this source belongs to.</param>
            /// <param name="sourceRoutingId">Source routing Id.</param>
            /// <param name="cueUniqueId">Unique id of the cue.</param>
            /// <param name="nOutputActionIndex">Index of the output action within the cue.</param>
            /// <param name="bSourceStatusIsIgnored">Whether the source status is ignored.</param>
            public CueOutputActionEventSourceHostMemento(int eventRoutingId, int sourceRoutingId, int cueUniqueId, int nOutputActionIndex,
                                        bool bSourceStatusIsIgnored)
                : base(eventRoutingId, sourceRoutingId, bSourceStatusIsIgnored)
            {
                m_cueUniqueId = cueUniqueId;
                m_nOutputActionIndex = nOutputActionIndex;
            }

            #endregion CueOutputActionEventSourceHostMemento Ctor
            #region Properties

            public int CueUniqueId
            {
                get { return m_cueUniqueId; }
            }

            public int OutputActionIndex
            {
                get { return m_nOutputActionIndex; }
            }
            #endregion Properties
        }
        #endregion Constructors, Destructors, and Lifetime Members

        #region EventSourceHost Overrides

        protected override string DebugTracableTypeName
        {
            get { return "CueOutputActionEventSourceHost"; }
        }

        #region Properties

        /// <summary>
        /// Return CueUniqueId
        /// </summary>
        public int CueUniqueId
        {
            get { return m_cueUniqueId; }
        }

        /// <summary>
        /// Return OutputActionIndex.
        /// </summary>
        public int OutputActionIndex
        {
            get { return m_nOutputActionIndex; }
        }

        #endregion Properties

        #region Private Members
        /// <summary>
        /// Finds the output action for the configured cue and index.
        /// </summary>
        protected OutputAction GetOutputAction()
        {
            return EventManager.Instance.IOActionProvider?.FindOutputAction(m_cueUniqueId, m_nOutputActionIndex);
        }

        /// <summary>
        /// Attaches this source to the configured output action.
        /// </summary>
        protected override void Update()
        {
            // Detaching first restores the previous action's callback before a new action is
            // looked up.
            Destroy();

            base.Update();

            m_outputAction = GetOutputAction();

            if (m_outputAction != null)
            {
                // Destroy above has put the original callback back and cleared it, so re-attaching
                // to the same action never captures OnDoFire as the "original", which would make
                // it call itself endlessly.
                m_delFireCue ??= m_outputAction.DoFire;

                // Route firing through this source
                m_outputAction.DoFire = OnDoFire;
            }
        }

        /// <summary>
        /// Restores the output action's original fire callback.
        /// </summary>
        public override void Destroy()
        {
            // Puts back the callback captured in Update, then forgets the action and its
            // callback, so the next Update captures the callback of the action it finds.
            if (m_outputAction != null)
            {
                m_outputAction.DoFire = m_delFireCue;
                m_outputAction = null;
                m_delFireCue = null;
            }

            base.Destroy();
        }

        /// <summary>
        /// Fires the source when the test is switched on.
        /// </summary>
        /// <param name="on">Whether the test is switched on.</param>
        public override void InvokeTest(bool on)
        {
            // Passing null runs the status pulse without calling the original cue fire callback,
            // so a test does not fire the cue itself.
            if (on)
                m_fireCue(null);
        }

        /// <summary>
        /// Worker for the thread activated by the Cue mechanism, i.e., OutputActionRunRequest's event. 
        /// </summary>
        private void ThreadCallback()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("CueOutputActionEventSourceHost");
                // Flip status
                SetCurrentStatus(new EventStatusPulseValueEventArgs());
            }
            catch (Exception ex)
            {
                s_traceSource.TraceEvent(TraceEventType.Error, 0, "ThreadCallback: Exception: {0}", ex);
                // The exception is rethrown only when the process is set to terminate on unhandled
                // exceptions; otherwise it is just logged.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Callback to handle owner of cue, i.e., activated cue
        /// </summary>
        /// <param name="nIndex">Index passed on to the original fire callback.</param>
        private void OnDoFire(int nIndex)
        {
            m_fireCue(nIndex);
        }

        private void FireCue(int? nIndex)
        {
            // The status pulse runs on the thread pool so the cue's own fire path is not held up
            // by event processing.
            Task.Run(RunThreadCallback);
            // A null index marks a test invocation. Real fires are always passed on to the
            // original callback so the cue action still runs.
            if (m_delFireCue != null && nIndex != null)
            {
                m_delFireCue(nIndex.Value);
            }
        }

        #endregion Private Members

        /// <summary>
        /// Specifies the desired Cue and OutputAction index.
        /// If they differ from the current ones, the source is re-attached (see Update()).
        /// </summary>
        /// <param name="nCueId">Unique id of the cue.</param>
        /// <param name="nOutputActionIndex">Index of the output action within the cue.</param>
        public void SetCueOutputAction(int nCueId, int nOutputActionIndex)
        {
            // Re-attaching happens only when the cue or the index has changed, so assigning the
            // same values again keeps the existing hook.
            if (m_cueUniqueId != nCueId || m_nOutputActionIndex != nOutputActionIndex)
            {
                Destroy();
                m_cueUniqueId = nCueId;
                m_nOutputActionIndex = nOutputActionIndex;
                UpdateIfAllowed();
            }
        }

        #region StubModuleHost Overrides

        public override void ConfigureFromMemento(EventModuleHostMemento memento, Event owner)
        {
            base.ConfigureFromMemento(memento, owner);
            if (memento is CueOutputActionEventSourceHostMemento member)
            {
                SetCueOutputAction(member.CueUniqueId, member.OutputActionIndex);
            }
        }

        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            base.ConfigureFromEventArgs(args, owner);
            if (args is CueEventSourceSettingsValueEventArgs newArgs)
            {
                SetCueOutputAction(newArgs.CueUniqueId, newArgs.OutputActionIndex);
            }
        }

        public override EventModuleHostMemento CreateMemento()
        {
            return new CueOutputActionEventSourceHostMemento(m_eventRoutingId, m_parentRoutingId, m_cueUniqueId, m_nOutputActionIndex, SourceStatusIsIgnored);
        }

        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new CueEventSourceSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled, CurrentStatusBool, m_cueUniqueId,
                                                                                m_nOutputActionIndex, SourceStatusIsIgnored);
        }

        public override EventModuleSettingsValueEventArgs CollateEventArgsForDuplication()
        {
            // Cue id and index are zeroed so that a duplicated source is not attached to the same
            // cue action as this one.
            return new CueEventSourceSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled, CurrentStatusBool,
                                                                                0, 0, SourceStatusIsIgnored);
        }
        #endregion StubModuleHost Overrides


        private void RunThreadCallback()
        {
            ThreadCallback();
        }
        #endregion  EventSourceHost Overrides
    }
}
