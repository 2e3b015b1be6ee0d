using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.KvmCard;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.Severity;

namespace KvmCard
{
    /// <summary>
    /// Class for handling connections to I/O on the KVM card.
    /// </summary>
    internal abstract class KvmCardGpioPort
    {
        private readonly KvmCardInputsControl inputsControl;
        private readonly EventAssignerControl outputsListener;
        protected readonly SeverityTraceSource trace;
        private bool assigned;
        private GpioCollection lastReceivedOutputStates;
        private GpioCollection lastSentInputStates;

        internal abstract void ApplyOutputStates(GpioCollection outputStates);
        /// <summary>
        /// Returns how many gates it handled; the physical port returns 16 and the virtual port 0.
        /// </summary>
        public abstract int ProcessGpiData(ushort gpiOffset, ushort gpiStates);

        /// <summary>
        /// Initializes a new instance of the <see cref="KvmCardGpioPort"/> class.
        /// </summary>
        /// <param name="traceSource">SeverityTraceSource for logging</param>
        protected KvmCardGpioPort(SeverityTraceSource traceSource)
        {
            trace = traceSource;
            // The inputs control reads LastSentInputStates back from this port on Prepare.
            inputsControl = new KvmCardInputsControl(this);
            outputsListener = new EventAssignerControl("KvmCardOutputsListener", AssignerRegularity.KvmCardSystem, AssignerRegularityHelper.Min(AssignerRegularity.KvmCardSystem));
            outputsListener.DisplayChanged += OnDisplayChanged;
        }

        protected internal GpioCollection LastSentInputStates
        {
            get { return lastSentInputStates; }
            private set { lastSentInputStates = value; }
        }

        public void AssignControls(SurfaceId surfaceId)
        {
            // Assign controls
            if (!assigned)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0, "Assigning inputs and outputs Controls to server.");

                // A primary connection gets input handling only; others get input and output
                // handling.
                AssignerRegularity functionRegularity = (surfaceId.ConnectivityMode == ConnectivityMode.Primary) ? AssignerRegularity.InputHandler : AssignerRegularity.InputOutputHandler;

                // Normally only the master will be primary anyway
                Assigner.TheAssigner.AssignByName(inputsControl.Id, AssignerControlLocation.ThisSystem, "KvmCardInputsDriver", functionRegularity, (int)surfaceId.ConnectionIndex, AssignerControlRegularity.Min, AssignerFunctionLocation.ControlSystem);
                Assigner.TheAssigner.AssignByName(outputsListener.Id, AssignerControlLocation.ThisSystem, "KvmCardOutputsDriver", functionRegularity, (int)surfaceId.ConnectionIndex, AssignerControlRegularity.Min, AssignerFunctionLocation.ControlSystem);

                assigned = true;
            }
        }

        /// <summary>
        /// Send gate level changes to server 
        /// </summary>
        /// <param name="inputStates">The level data</param>
        public void SendInputStates(GpioCollection inputStates)
        {
            inputsControl.SendInputStates(inputStates);
            // Stored after sending so Prepare can replay it even if the control was not prepared
            // yet.
            LastSentInputStates = inputStates;
        }

        /// <summary>
        /// Receive level changes from server, to set relay states
        /// </summary>
        /// <param name="sender">Standard parameter</param>
        /// <param name="e">Event arguments containing GpioCollection type</param>
        private void OnDisplayChanged(object sender, ValueEventArgs e)
        {
            var state = e as GpioCollectionValueEventArgs;
            if (state != null)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0, "Received GPO states from server Function: {0}", state.GpioCollection);
                // Kept so RecallOutputStates can reapply it after a reconnect.
                lastReceivedOutputStates = state.GpioCollection;
                ApplyOutputStates(state.GpioCollection);
            }
        }

        /// <summary>
        /// Recall the last known states of the relay (used on server reconnection after disconnect)
        /// </summary>
        public void RecallOutputStates()
        {
            // Does nothing until the server has sent output states at least once.
            if (lastReceivedOutputStates != null)
            {
                ApplyOutputStates(lastReceivedOutputStates);
            }
        }

        /// <summary>
        /// Log input states
        /// </summary>
        /// <param name="prefix">Descriptive text to append to the logged info,</param>
        public void LogInputStates(string prefix)
        {
            if (LastSentInputStates != null)
            {
                Console.WriteLine("{0}GPI States {1}", prefix, LastSentInputStates);
            }
            else
            {
                Console.WriteLine("{0}GPI States unknown (no data received from KVM card)", prefix);
            }
        }

        /// <summary>
        /// Add output states to console
        /// </summary>
        /// <param name="prefix">Descriptive text to display</param>
        public void LogOutputStates(string prefix)
        {
            if (lastReceivedOutputStates != null)
            {
                Console.WriteLine("{0}GPO States {1}", prefix, lastReceivedOutputStates);
            }
            else
            {
                Console.WriteLine("{0}GPO States unknown (no data received from server)", prefix);
            }
        }
    }
}
