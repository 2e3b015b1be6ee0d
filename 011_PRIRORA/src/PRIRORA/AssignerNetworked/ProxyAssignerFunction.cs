/*
 * Stands in locally for a function owned by a remote client. Input for the function is forwarded
 * on the client's ResolveStream using the control handle, and prepare and display data arriving
 * from the client is sequence-checked before it is applied to the attached controls. The client is
 * joined when the first control is attached and left when the last one is removed. The control
 * handle must be set before prepare data can reach the controls, and SetExpired marks the function
 * as dead by giving both handles ExpiredHandle.
 */
using System;
using System.Diagnostics;
using System.Text;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerService;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.MemoryPool;

namespace PRIRORA.AssignerNetworked
{
    public class ProxyAssignerFunction : AssignableFunction
    {
        // Constants
        internal const int NoControlHandle = -1;
        /// <summary>
        /// The same value as ProxyAssignerControl.ProxyControlExpired.
        /// </summary>
        private const int ExpiredHandle = -2;


        // Fields
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("ProxyAssignerFunction");
        private AssignerRemoteServerInfo client = null;
        private bool clientDetached = false;
        /// <summary>
        /// Starts as NoControlHandle until the ControlHandle setter receives a real handle.
        /// </summary>
        private int controlHandle = -1;
        private int functionHandle = 0;


        // Constructors
        internal ProxyAssignerFunction(FunctionId functionId, int functionHandle,
            AssignerRemoteServerInfo client) : base(functionId, null)
        {
            this.client = client;
            this.functionHandle = functionHandle;
        }


        // Methods
        internal void DetachClient()
        {
            // Only sets the flag; within this class it is read only by IsClientDetached.
            clientDetached = true;
        }

        internal bool IsClientDetached()
        {
            return clientDetached;
        }

        internal void SetExpired()
        {
            // Sets the fields directly because the ControlHandle setter would reject -2.
            controlHandle = ExpiredHandle;
            functionHandle = ExpiredHandle;
            client = null;
        }

        internal bool CheckHadTheseFunctionAndControlHandles(int expectedFunctionHandle, int expectedControlHandle)
        {
            // Both handles are checked even after a mismatch, so each difference is logged.
            bool result = true;
            if (functionHandle != expectedFunctionHandle)
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "CheckHadTheseFunctionAndControlHandles: Function handle different. Had {0} not {1}",
                    functionHandle, expectedFunctionHandle);
                result = false;
            }
            if (controlHandle != expectedControlHandle)
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "CheckHadTheseFunctionAndControlHandles: Control handle different. Had {0} not {1}",
                    controlHandle, expectedControlHandle);
                result = false;
            }
            return result;
        }


        // Properties
        internal int FunctionHandle {
            get {
                return functionHandle;
            }
        }
        internal int ControlHandle {
            get {
                return controlHandle;
            }
            set {
                // Accepts 101 or more, or NoControlHandle; for example 50 is logged and ignored,
                // leaving the old handle.
                if (value >= 101 || value == NoControlHandle)
                {
                    // Moving from one real handle to another is logged but still applied; setting
                    // NoControlHandle here while a handle is held is also logged, whereas
                    // ClearControlHandle clears it silently.
                    if (controlHandle != NoControlHandle && value != controlHandle)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0,
                            "Unexpected change of control handle to {0} for {1}", value, this);
                    }
                    controlHandle = value;
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error, 0,
                        "Attempt to set control handle to an invalid value {0} for control {1}", value,
                        this);
                }
            }
        }

        internal void ClearControlHandle()
        {
            controlHandle = NoControlHandle;
        }

        internal bool HasNoControlHandle()
        {
            return controlHandle == NoControlHandle;
        }

        internal void SetFunctionHandle(int handle)
        {
            functionHandle = handle;
        }

        public override void Show(string preamble)
        {
            base.Show(preamble);
            Console.WriteLine("{0}Function handle: {1}", preamble, functionHandle);
            Console.WriteLine("{0}Control handle: {1}", preamble, controlHandle);
            if (client == null)
            {
                Console.WriteLine("{0}Client is NULL!", preamble);
            }
            else
            {
                Console.WriteLine("{0}Client: {1}", preamble, client);
            }
        }

        private void SendInput(ValueEventArgs value)
        {
            try
            {
                // Input before a control handle arrives is not sent, only warned about.
                if (controlHandle != NoControlHandle)
                {
                    client.ResolveStream.SendProxyInputBatch(controlHandle, value);
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Warning, 0, "Can't input for function [{0}]", this);
                }
            }
            catch (Exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "ProxyAssignerFunction cannot send!");
            }
        }
        protected override void Input(ValueEventArgs e)
        {
            SendInput(e);
        }

        public override string ToString()
        {
            StringBuilder e = new StringBuilder();
            e.Append(base.ToString());
            e.Append(" Server:[");
            e.Append((client != null) ? client.ResolveStream.DiagName : "Expired");
            e.Append("] CH:").Append(controlHandle).Append(" FH:").Append(functionHandle);
            // Y or N shows whether prepare data and a displayed value are present.
            e.Append(" PrD:").Append((PrepareData == null) ? "N" : "Y");
            e.Append(" LDV:").Append((LastDisplayedValue == null) ? "N" : "Y");

            return e.ToString();
        }

        internal void SetPrepareData(PrepareEventArgs prepareData, bool checkSequence = true)
        {
            if (checkSequence)
            {
                // Callers can skip the check when the data does not come in the client's sequence.
                client.ResolveStream.CheckSequence(prepareData.SequenceNo);
            }
            PrepareData = prepareData;
            // The prepare data is kept even without a control handle, so FunctionReady becomes
            // true, but the controls are prepared only once a handle exists.
            if (controlHandle == NoControlHandle)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Got prepare data but no control handle for {0}",
                    this);
                return;
            }
            PrepareAllControls(PrepareDisplayAction.PrepareControl);
        }

        protected override bool FunctionReady()
        {
            return PrepareData != null;
        }

        public override void SendToDisplays(ValueEventArgs e)
        {
            // The sequence is checked before the prepare test, so it advances even for displays
            // that are dropped.
            client.ResolveStream.CheckSequence(e.SequenceNo);
            if (PrepareData == null)
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "Call to display but never prepared for {0}", this);
            }
            else
            {
                base.SendToDisplays(e);
            }
        }

        internal void CheckSequence(AssignerArgs args)
        {
            client.ResolveStream.CheckSequence(args.SequenceNo);
        }

        /// <summary>
        /// Whether the function has been expired; data still arriving for it reaches no control.
        /// </summary>
        internal bool AddTreeNode()
        {
            // Also true if SetFunctionHandle was given -2.
            return functionHandle == ExpiredHandle;
        }

        /// <summary>
        /// Data arriving for an expired function is dropped.
        /// </summary>
        internal void FormatWindow(AssignerArgs args)
        {
            trace.TraceEvent(TraceEventType.Warning, 0, "Dropped {0} for expired function {1}", args, this);
        }

        internal bool NeedsPrepareData()
        {
            return PrepareData == null;
        }

        protected override void ControlAdded()
        {
            // When the count has reached one, the first control has just been attached, so the
            // client is joined once.
            if (NumControls == 1)
            {
                client.JoinFunction(this);
            }
        }

        protected override void ControlRemoved()
        {
            // When the count has fallen to zero, the last control has gone, so the client is left.
            if (NumControls == 0)
            {
                client.ExitDevice(this);
            }
        }
    }
}
