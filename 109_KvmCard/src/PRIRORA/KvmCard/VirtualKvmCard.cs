/*
 * Implements a KVM card with no hardware behind it, for testing and demo use. Creating one
 * attaches a virtual GPIO port and registers a FakeStatus command with the shared command
 * interpreter. That command edits the set of connected video sources held in m_path and passes the
 * result to the KvmCardManager singleton. The card operations it overrides only write trace
 * entries, except EditXmlFile, which also records its argument and reports success.
 */
#pragma warning disable CAVCC

namespace PRIRORA.KvmCard
{
    using CmdInterp;
    using NetworkTypes;
    using NetworkTypes.Enums;
    using NetworkTypes.GpioLib;
    using Severity;
    using System.Diagnostics;
    using global::KvmCard;
    using UtilsLib;

    /// <summary>
    /// Virtual implementation of a KVM Card for testing and demo purposes
    /// </summary>
    public sealed class VirtualKvmCard : KvmCard
    {
        // Track the connected kvm connections
        private PRIRORA.NetworkTypes.Enums.KvmDisplayConnections m_path;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("VirtualKvmCard");

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualKvmCard"/> class.
        /// </summary>
        public VirtualKvmCard(string serial)
            : base(serial)
        {
            // The port keeps a reference to this card but sends nothing back to it.
            this.KvmCardGpioPort = new VirtualKvmCardGpio(this);

            this.AddCustomCommands();

            s_trace.TraceEvent(
                TraceEventType.Information,
                0,
                "Created virtual KVM card \"{0}\"",
                serial);
        }

        /// <summary>
        /// Only writes a trace entry; nothing is requested or shown, whatever showOnTerminal is.
        /// </summary>
        internal override void ListEmulator(bool showOnTerminal)
        {
            s_trace.TraceEvent(
                TraceEventType.Information,
                0,
                "RequestGpiData: Called with showOnTerminal {0}",
                showOnTerminal);
        }

        internal override void DeployView()
        {
            s_trace.TraceEvent(
                TraceEventType.Information,
                0,
                "RequestKvmStates: Called.");
        }

        /// <summary>
        /// Records the functions in the inherited m_lastSentKvmFunctions field instead of sending
        /// them anywhere, and returns true in every case.
        /// </summary>
        internal override bool EditXmlFile(PRIRORA.NetworkTypes.KvmFunctions kvmFunctions)
        {
            this.m_lastSentKvmFunctions = kvmFunctions;

            s_trace.TraceEvent(
                TraceEventType.Information,
                0,
                "SendKvmFunction: Called with KVM function {0}",
                kvmFunctions);

            return true;
        }

        /// <summary>
        /// Adds custom commands to interpreter
        /// </summary>
        private void AddCustomCommands()
        {
            // FindOrAddLevel reuses an existing KVMcard level, so each virtual card that is
            // constructed adds its FakeStatus command to that same level.
            var level = Singleton<Interp>.Instance.FindOrAddLevel(
                "KVMcard",
                "KVM Card commands");

            // Every argument is optional with a default of false, which lets one call change any
            // subset of the sources.
            Cmd cmd = new Cmd(
                "FakeStatus",
                "Fake the status of video inputs (connected or not)",
                this.OnFakeStatusCommand,
                new OptionalArgument("internal3", "Internal 3 connected t/f", false),
                new OptionalArgument("user1", "User PC 1 connected t/f", false),
                new OptionalArgument("user2", "User PC 2 connected t/f", false),
                new OptionalArgument("aux", "Aux connected t/f", false));

            level.AddCmd(cmd);
        }

        private void OnFakeStatusCommand(UserArgumentValues args)
        {
            // Each flag starts from the current bit in m_path and is overwritten only when its
            // argument was supplied, so sources left out of the command keep their state.
            bool user1 = (this.m_path & KvmDisplayConnections.User1) != 0;
            if (args.ArgumentIsPresent("user1"))
            {
                args.GetBoolValueForArgument("user1", out user1);
            }

            bool user2 = (this.m_path & KvmDisplayConnections.User2) != 0;
            if (args.ArgumentIsPresent("user2"))
            {
                args.GetBoolValueForArgument("user2", out user2);
            }

            bool aux = (this.m_path & KvmDisplayConnections.Aux) != 0;
            if (args.ArgumentIsPresent("aux"))
            {
                args.GetBoolValueForArgument("aux", out aux);
            }

            // Each source bit is set or cleared to match its flag. For example, with User1 and Aux
            // connected, giving only user2 as true leaves all three set, while giving only aux as
            // false leaves just User1.
            if (user1)
            {
                this.m_path |= KvmDisplayConnections.User1;
            }
            else
            {
                this.m_path &= ~KvmDisplayConnections.User1;
            }

            if (user2)
            {
                this.m_path |= KvmDisplayConnections.User2;
            }
            else
            {
                this.m_path &= ~KvmDisplayConnections.User2;
            }

            if (aux)
            {
                this.m_path |= KvmDisplayConnections.Aux;
            }
            else
            {
                this.m_path &= ~KvmDisplayConnections.Aux;
            }

            System.Console.WriteLine("Source states: {0}", this.m_path);

            // The whole updated set goes to the manager every time, including sources the command
            // did not touch.
            Singleton<KvmCardManager>.Instance.SetConnectedInputs(m_path);
        }
    }
}
