/*
 * Stands in locally for a control that belongs to a remote subscriber. Display and Prepare are
 * forwarded to the connected assigner's service with this control's function handle, and the data
 * returned by reference is kept so IsBad and Show can report whether the remote side ever
 * answered. Send records whether the last switch event left the control pressed and whether it is
 * touched, so ProcessDisconnection can send the matching Release or touch Off before the base
 * class handles the disconnection. SetExpired drops the subscriber and marks both handles as
 * expired.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.MemoryPool;

namespace PRIRORA.AssignerNetworked
{
    using Assigner = PRIRORA.AssignerLib.Assigner;

    public class ProxyAssignerControl : AssignableControl
    {
        // Constants
        public const int ProxyControlExpired = -2;

        // Fields
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("ProxyAssignerControl");
        /// <summary>
        /// Both handles become ProxyControlExpired (-2) after SetExpired.
        /// </summary>
        private int functionHandle;
        private int controlHandle;
        private AssignerSubscriberInfo subscriber;
        /// <summary>
        /// Last data handed back by the service; each is null until the first successful call and
        /// again after SetExpired.
        /// </summary>
        private ValueEventArgs lastDisplay = null;
        private PrepareEventArgs lastPrepare = null;
        /// <summary>
        /// True after a Press or PrePress, false after any other switch value.
        /// </summary>
        private bool lastSendPressOrPrePress;
        private bool touched;


        // Constructors
        public ProxyAssignerControl(string name, AssignerRegularity regularity, int regular, int index, int handle,
            int functionHandle, AssignerSubscriberInfo subscriber) : base(name, regularity, regular, index)
        {
            this.functionHandle = functionHandle;
            this.subscriber = subscriber;
            controlHandle = handle;
        }


        // Properties
        public int ControlHandle {
            get {
                return controlHandle;
            }
        }

        public int FunctionHandle {
            get {
                return functionHandle;
            }
        }


        // Methods
        public void SetExpired()
        {
            functionHandle = ProxyControlExpired;
            controlHandle = ProxyControlExpired;
            // The press and touch flags are left as they are, but ProcessDisconnection sends
            // nothing once subscriber is null.
            subscriber = null;
            lastDisplay = null;
            lastPrepare = null;
        }

        public override void Display(ValueEventArgs e)
        {
            if (FunctionAssigned)
            {
                ((ConnectedAssigner)Assigner.TheAssigner).Service.BatchSpecificReturnProxyDisplay(subscriber.ServiceSubscriberInfo,
                    functionHandle, ref e);
                // Records e as it is after the call, since it is passed by reference and may then
                // hold a different object.
                lastDisplay = e;
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Display: No function assigned!");
            }
        }
        protected override void DoTimedDisplay(ValueEventArgs e)
        {
            Display(e);
        }

        protected override void DoTimedPrepare(PrepareEventArgs e)
        {
            Prepare(e);
        }
        internal bool IsBad()
        {
            // A control counts as bad unless both a display and a prepare have returned data; for
            // example, one that was prepared but never displayed is bad.
            return (lastDisplay == null || lastPrepare == null);
        }
        public override void DisplayMessage(MsgEventArgs m)
        {
            // With no function assigned the message is dropped without a trace, unlike the other
            // forwarders.
            if (FunctionAssigned)
            {
                ((ConnectedAssigner)Assigner.TheAssigner).Service.BackgroundSpecificReturnProxyDisplayMessage(subscriber.ServiceSubscriberInfo,
                    functionHandle, m);
            }
        }

        public override void AllDisplayMessage(MsgEventArgs m)
        {
            if (FunctionAssigned)
            {
                ((ConnectedAssigner)Assigner.TheAssigner).Service.BackgroundSpecificReturnProxyAllDisplayMessage(
                    subscriber.ServiceSubscriberInfo,
                    functionHandle, m);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "AllDisplayMessage: No function assigned!");
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            if (FunctionAssigned)
            {
                ((ConnectedAssigner)Assigner.TheAssigner).Service.BatchSpecificReturnProxyPrepareAndControlHandle(
                    subscriber.ServiceSubscriberInfo,
                    functionHandle, controlHandle, ref e);
                lastPrepare = e;
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Prepare: No function assigned!");
            }
        }

        public void DeassignFunction()
        {
            base.DeassignFunction();
        }

        protected override void ProcessDisconnection()
        {
            // If the last switch event left the control pressed, a Release is synthesised so the
            // remote side does not stay pressed after the disconnect.
            if (lastSendPressOrPrePress && subscriber != null)
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                    "ProcessDisconnection: Send release from proxy control {0}", this);
                // This goes through the overridden Send, so the Release also resets
                // lastSendPressOrPrePress to false; likewise touch Off resets touched.
                Send(new SwitchValueEventArgs(SwitchEventType.Release,
                    (short) subscriber.ServiceSubscriberInfo.SurfaceId));
            }
            if (touched && subscriber != null)
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                    "ProcessDisconnection: Send touch off from proxy control {0}", this);
                Send(new TouchValueEventArgs(TouchEventType.Off, (short) subscriber.ServiceSubscriberInfo.SurfaceId));
            }
            // The base handling runs only after the synthetic events have been sent.
            base.ProcessDisconnection();
        }

        public override void Send(ValueEventArgs e)
        {
            SwitchValueEventArgs switchValueEventArgs = e as SwitchValueEventArgs;
            if (switchValueEventArgs != null)
            {
                // Any other switch value, such as Release, clears the flag.
                lastSendPressOrPrePress = (switchValueEventArgs.SwitchValue == SwitchEventType.Press ||
                                switchValueEventArgs.SwitchValue == SwitchEventType.PrePress);
                if (trace.Switch.ShouldTrace(TraceEventType.Information))
                {
                    Console.WriteLine(
                        "Send: Checking for press/prepress sets m_lastSendPressOrPrePress to {0} for control {1}",
                        lastSendPressOrPrePress, this);
                }
            }
            else
            {
                TouchValueEventArgs touchValueEventArgs = e as TouchValueEventArgs;
                if (touchValueEventArgs != null)
                {
                    touched = (touchValueEventArgs.TouchValue == TouchEventType.On);
                    if (trace.Switch.ShouldTrace(TraceEventType.Information))
                    {
                        Console.WriteLine("Send: Checking for touch on/off sets m_touched to {0} for control {1}",
                            touched, this);
                    }
                }
            }
            // Every event reaches the base class, whatever its type.
            base.Send(e);
        }

        public override void Show(string preamble)
        {
            base.Show(preamble);
            Console.WriteLine("{0}Function handle: {1}", preamble, functionHandle);
            Console.WriteLine("{0}Control handle: {1}", preamble, controlHandle);
            if (lastPrepare == null)
            {
                Console.WriteLine("{0}Last returned prepare is NULL.", preamble);
            }
            else
            {
                Console.WriteLine("{0}Last returned prepare data:", preamble);
                Console.WriteLine("{0}  {1}", preamble, lastPrepare);
            }
            if (lastDisplay == null)
            {
                Console.WriteLine("{0}Last returned display is NULL.", preamble);
            }
            else
            {
                Console.WriteLine("{0}Last returned display data:", preamble);
                Console.WriteLine("{0}  {1}", preamble, lastDisplay);
            }
            Console.WriteLine("{0}Subscriber: {1}", preamble, subscriber);
        }

        public override string ToString()
        {
            // An expired control shows "Null subscriber!" and -2 for both handles.
            return base.ToString() + " Subscriber:[" + ((subscriber != null)
                       ? subscriber.ServiceSubscriberInfo.DiagName
                       : "Null subscriber!") + "] FunHan: " + functionHandle + " ConHan: " + controlHandle;
        }
    }
}
