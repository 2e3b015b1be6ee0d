/*
 * Abstract base that links a KVM card's general-purpose inputs and outputs to the server through
 * two assigner controls: an inputs driver that forwards input states the card reports, and a
 * listener whose DisplayChanged events carry output states from the server. Incoming output states
 * are cached, then handed to the subclass's SetOutputStates, and RefreshOutputs reapplies that
 * cache. AssignToServer binds both controls by name and acts only on its first call per instance.
 * Sent input states are remembered so the driver can resend them once prepared, and both caches
 * back the console Show methods.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.Severity;

namespace KvmCard
{
    /// <summary>Manages GPIO state on a particular KVM card</summary>
    internal abstract class KvmCardGpio
    {
        /// <summary>
        /// Control that sends the GPI states to the server
        /// </summary>
        private readonly KvmCardInputsDriver m_inputsDriver;

        /// <summary>
        /// Control that receives the GPO states from the server
        /// </summary>
        private readonly EventAssignerControl m_outputsListener;

        /// <summary>
        /// Shared with subclasses; set once from the constructor argument.
        /// </summary>
        protected readonly SeverityTraceSource m_trace;

        /// <summary>Have we done our initial server assignment</summary>
        private bool m_assigned;

        /// <summary>
        /// Null until the first output-state event arrives, so RefreshOutputs does nothing and
        /// ShowOutputStates reports unknown until then.
        /// </summary>
        private GpioCollection m_lastReceivedOutputStates;
        private GpioCollection m_lastSentInputStates;

        protected KvmCardGpio(SeverityTraceSource trace)
        {
            m_trace = trace;
            // The driver gets this instance so its Prepare can read LastSentInputStates and replay
            // them.
            m_inputsDriver = new KvmCardInputsDriver(this);
            m_outputsListener = new EventAssignerControl("KvmCardOutputsListener", AssignerRegularity.InputsBase, AssignerRegularityHelper.Min(AssignerRegularity.InputsBase), 0);
            m_outputsListener.DisplayChanged += OnDisplayChanged;
        }

        /// <summary>
        /// The last GPI states sent to the server.
        /// </summary>
        /// <value>The last GPI states sent to the server.</value>
        protected internal GpioCollection LastSentInputStates { get { return m_lastSentInputStates; } private set { m_lastSentInputStates = value; } }

        /// <summary>
        /// Assigns to server.
        /// </summary>
        /// <param name="surfaceId">The surface id.</param>
        public void AssignToServer(SurfaceId surfaceId)
        {
            if (!m_assigned)
            {
                m_trace.TraceEvent(TraceEventType.Verbose, 0, "Assigning inputs and outputs Controls to server.");
                // Network connections use OutputsBase; every other connectivity mode uses
                // OutputsBase + 1.
                AssignerRegularity ar = surfaceId.ConnectivityMode == ConnectivityMode.Network
                    ? AssignerRegularity.OutputsBase
                    : AssignerRegularity.OutputsBase + 1;
                // Both controls share the same regularity and connection index, differing only in
                // the name they are bound under.
                PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(m_inputsDriver.Id, AssignerControlLocation.Client, "KvmCardInputsDriver", ar, (int)surfaceId.ConnectionIndex, 0, AssignerFunctionLocation.Surface);
                PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(m_outputsListener.Id, AssignerControlLocation.Client, "KvmCardOutputsDriver", ar, (int)surfaceId.ConnectionIndex, 0, AssignerFunctionLocation.Surface);
                m_assigned = true;
            }
        }
        /// <summary>Send GPIO input states to the server</summary>
        /// <param name="gpi"></param>
        public void SendInputStates(GpioCollection gpi)
        {
            m_inputsDriver.PutInputStates(gpi);
            // Stored even when the driver is not yet prepared and drops the send, so Prepare can
            // replay it later.
            LastSentInputStates = gpi;
        }

        private void OnDisplayChanged(object sender, ValueEventArgs args)
        {
            GpioCollectionValueEventArgs e = args as GpioCollectionValueEventArgs;
            // Events of any other argument type are ignored and leave the cache unchanged.
            if (e == null) return;
            m_trace.TraceEvent(TraceEventType.Verbose, 0, "Received GPO states from server Function: {0}",
                e.GpioCollection);
            // Cached before applying so RefreshOutputs can reapply the same states later.
            m_lastReceivedOutputStates = e.GpioCollection;
            SetOutputStates(e.GpioCollection);
        }

        /// <summary>
        /// Set force hardware outputs to output values
        /// </summary>
        public void RefreshOutputs()
        {
            if (m_lastReceivedOutputStates != null)
            {
                SetOutputStates(m_lastReceivedOutputStates);
            }
        }

        /// <summary>
        /// Subclasses push states to hardware; called both for fresh server data and for refreshes.
        /// </summary>
        internal abstract void SetOutputStates(GpioCollection outputStates);
        public abstract int WriteRegister(ushort register, ushort value);

        public void ShowInputStates(string preamble)
        {
            if (LastSentInputStates != null)
                Console.WriteLine("{0}GPI States {1}", preamble, LastSentInputStates);
            else
                Console.WriteLine("{0}GPI States unknown (no data received from KVM card)", preamble);
        }

        public void ShowOutputStates(string preamble)
        {
            if (m_lastReceivedOutputStates != null)
                Console.WriteLine("{0}GPO States {1}", preamble, m_lastReceivedOutputStates);
            else
                Console.WriteLine("{0}GPO States unknown (no data received from server)", preamble);
        }
    }
    
}
