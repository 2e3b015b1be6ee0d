/*
 * Implements the TRACE command, which switches tracing of control, monitoring and metering
 * messages from the shared ConMon client on and off. Each kind is a MessageTracer holding a name,
 * a switch letter, an on/off flag and delegates that attach or detach a static handler on the
 * matching client event. Execute toggles the tracers named in the arguments, or prints every
 * tracer's state when none is named. The handlers write each message, with its sender's device
 * name, to the trace source at Verbose level.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.CmdInterp;
using DanteFacade;
using DanteFacade.Browsing;
using DanteFacade.ConMon;
using JetBrains.Annotations;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;
using Command = PRIRORA.DanteDotNet.Diagnostics.ConMon.Command;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Manage tracing of RX ConMon messages received via the shared ConMon client.
    /// </summary>
    internal sealed class TraceCommand : Command {
        #region Construction

        public TraceCommand() {}

        #endregion // Construction


        #region Private

        /// <summary>
        /// The three handlers differ only in their event args type and where the message head is
        /// read from. Each resolves the sender's name before tracing the args object.
        /// </summary>
        private static void OnControlMessage(
            [NotNull] object sender,
            [NotNull] ControlMessageEventArgs e) 
        {
            var deviceName = GetSourceDeviceName(e.Message.Head);
            Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} sent {1}", new object[]{deviceName, e});
        }

        private static void OnMonitoringMessage(
            [NotNull] object sender,
            [NotNull] MonitoringMessageEventArgs e)
        {
            var deviceName = GetSourceDeviceName(e.Message.Head);
            Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} sent {1}", new object[]{deviceName, e});
        }

        private static void OnMeteringMessage(
            [NotNull] object sender,
            [NotNull] MeteringMessageEventArgs e)
        {
            var deviceName = GetSourceDeviceName(e.MeteringMessage.Head);
            Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} sent {1}", new object[]{deviceName, e});
        }

        /// <summary>
        /// Resolves a source device id to a name by scanning all valid devices, falling back to the
        /// placeholder text when none matches. The scan runs once for every traced message.
        /// </summary>
        [NotNull]
        public static string GetSourceDeviceName(
            [NotNull] MessageHead head)
        {
            var matcher = new DeviceIdMatcher();
              
            PriroraAssert.Assert(head != null);
            matcher.deviceId = head.SourceDeviceId;

            // The first device in enumeration order whose id equals the head's SourceDeviceId
            // wins.
            var device = Device.GetAllValidDevices().FirstOrDefault(matcher.Matches);
            if (device == null) {
                return "unknown device";
            } else {
                return device.Name;
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502",
            Justification = "Complex by virtue of the number of command-line variations",
            MessageId = "Cmd"
            )]
        public override CmdBase Cmd
        {
            get
            {
                // The switches are generated from tracers, so a tracer added to that array gets
                // its switch here automatically.
                return new Cmd(
                    "TRACE",
                    "Configure tracing of RX ConMon messages to " + Trace.Name +
                    "; omit all args to see tracing configuration.",
                    Execute,
                    tracers.Select(tracer => tracer.ToArgument()).ToArray());
            }
        }

        private void Execute([NotNull] UserArgumentValues args) {
            var selector = new ArgumentMatcher();

            selector.args = args;
            // Checked first because the Subscribe and Unsubscribe delegates all go through
            // DanteAPI.ConMonClient.
            if (!DanteAPI.ConMonClientExists) {
                Console.WriteLine("Error: no client to target for tracing.");
                return;
            }

            // Tracers are selected by their Name via ArgumentIsPresent, and with none selected the
            // call only reports state.
            var selected = tracers.Where(selector.IsSelected).ToArray();
            if (selected.Length == 0) {
                PrintTracingState();
                return;
            }
            // Each selected tracer flips on its own, so naming a tracer that is on turns it off.
            foreach (var tracer in selected) {
                tracer.Toggle();
            }
        }

        private void PrintTracingState() {
            foreach (var tracer in tracers) {
                Console.WriteLine(tracer);
            }
        }
        /// <summary>
        /// The on/off flags belong to this TraceCommand instance. Each pair of delegates adds and
        /// removes the same static method, so Unsubscribe detaches exactly what Subscribe attached.
        /// </summary>
        private readonly MessageTracer[] tracers = new []
        {
          new MessageTracer("control", 'c')
          {
            Subscribe = delegate
            {
              DanteAPI.ConMonClient.ReceivedControlMessage += OnControlMessage;
            },
            Unsubscribe = delegate
            {
              DanteAPI.ConMonClient.ReceivedControlMessage -= OnControlMessage;
            }
          },
          new MessageTracer("monitoring", 'm')
          {
            Subscribe = delegate
            {
              DanteAPI.ConMonClient.ReceivedMonitoringMessage += OnMonitoringMessage;
            },
            Unsubscribe = delegate
            {
              DanteAPI.ConMonClient.ReceivedMonitoringMessage -= OnMonitoringMessage;
            }
          },
          new MessageTracer("metering", 'e')
          {
            Subscribe = delegate
            {
              DanteAPI.ConMonClient.ReceivedMeteringMessage += OnMeteringMessage;
            },
            Unsubscribe = delegate
            {
              DanteAPI.ConMonClient.ReceivedMeteringMessage -= OnMeteringMessage;
            }
          }
        };
        #endregion // Private


        #region Nested

        /// <summary>
        /// Holds one message kind's tracing flag and the actions that start or stop it. Subscribe
        /// and Unsubscribe must be assigned before Toggle is called.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1501",
          Justification = "It is what it is",
          MessageId = "MessageTracer"
          )]
        [SuppressMessage("Microsoft.Maintainability", "CA1502",
         Justification = "It is what it is",
         MessageId = "MessageTracer"
        )]
        private class MessageTracer {
          public MessageTracer(string name, char switchChar) {
            this.name = name;
            this.switchChar = switchChar;
        }

        private bool TracingState {
            get { return tracing; }
            set { tracing = value; }
        }

        /// <summary>
        /// The flag is flipped first and then chooses the action. Starting from off, the first
        /// toggle subscribes, the second unsubscribes, and so on.
        /// </summary>
        public void Toggle() {
            TracingState = !TracingState;
            if (TracingState) {
                Subscribe();
            }
            else {
                Unsubscribe();
            }
        }

        private string Description {
            get { return string.Format("Toggle tracing of {0} messages.", Name); }
        }

        public string Name
        {
          get
          {
            return name;
          }
        }


        public Argument ToArgument() {
            return new SwitchArgument(switchChar, Name, Description);
        }
                           

            public Action Subscribe { get; set; }
            public Action Unsubscribe { get; set; }
            /// <summary>
            /// Used by PrintTracingState, e.g. "Tracing control: False" before the first toggle.
            /// </summary>
            public override string ToString() {
                return $"Tracing {Name}: {TracingState}";
            }


            private readonly string name;
            private readonly char switchChar;
            private bool tracing;
        }

        /// <summary>
        /// Carries the id to compare so that Matches can be passed as a method group to
        /// FirstOrDefault; deviceId must be set beforehand.
        /// </summary>
        private sealed class DeviceIdMatcher
        {
            public DeviceId deviceId;


            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
              "CA1062:Validate arguments of public methods",
              MessageId = "0",
              Justification = "It's not permitted to pass null as the first parameter of " +
                              "DanteFacade.Browsing.Device.Info()")]
            internal bool Matches(Device device)
            {
                var id = device.SafelyGetDeviceId();
                
                // A device whose id can't be obtained counts as not matching.
                return id != null &&
                    id.Equals(deviceId);
            }
        }

        /// <summary>
        /// Holds the parsed arguments for IsSelected, which serves as the Where predicate in
        /// Execute; args must be assigned first.
        /// </summary>
        private sealed class ArgumentMatcher
        {
            public UserArgumentValues args;

            internal bool IsSelected(MessageTracer tracer)
            {
                return args.ArgumentIsPresent(tracer.Name);
            }
        }
        #endregion // Nested
    }
}
