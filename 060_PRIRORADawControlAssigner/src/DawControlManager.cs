using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.MidiUtilsLib;

namespace PRIRORA.DawControl.Assigner
{
    /// <summary>
    /// Singleton class for handling DAW Control messages.
    /// There can be only one instance of this object.
    /// The class is abstract, inheriting classes enable platform-specific registration of the various MIDI ports used.
    /// </summary>
    public abstract class DawControlManager : IManagesDawPorts
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DawControlManager", SourceLevels.Information);

        // Store the singleton object
        private static DawControlManager s_theDawControlManager;

        /// <summary>
        /// Public property to access the singleton instance.
        /// Use this to access the running instance of the DawControlManager.
        /// </summary>
        public static DawControlManager TheDawControlManager
        {
            // Null until a derived class has been constructed, so callers running before that see
            // no manager.
            get => s_theDawControlManager;
            private set => s_theDawControlManager = value;
        }

        /// <summary>
        /// Gets the DawActionHandler object for the specified MIDI/IpMidi port number.
        /// </summary>
        /// <param name="portNum">Valid MIDI port number.</param>
        /// <returns>CallbackDawActionHandler object that can be used to install callbacks and send messages out to the given port.</returns>
        public CallbackDawActionHandler GetDawActionHandler(int portNum)
        {
            // The range asserted here is the same one IsValidPortNumber checks and the one the
            // constructor fills the dictionaries from.
            PriroraAssert.Assert(
                portNum >= AssignerRegularityHelper.Min(AssignerRegularity.DawControlMidiPort1) && portNum <= AssignerRegularityHelper.Max(AssignerRegularity.DawControlMidiPort1),
                $"DawControlManager: GetDawActionHandler: Port number out of range at {portNum}");
            // An out-of-range number yields null here, so callers that chain straight onto the
            // result need a port inside the constructed range.
            m_DawActionHandlers.TryGetValue(portNum, out CallbackDawActionHandler result);
            return result;
        }

        /// <summary>
        /// Gets the IDawControlInterface object that controls the IpMidi port with the specified number.
        /// </summary>
        /// <param name="portNum">Valid MIDI port number.</param>
        /// <returns>IDawControlInterface object that can be used to install callbacks for handshaking yet.</returns>
        public IDawControlInterface GetDawControlInterface(int portNum)
        {
            IDawControlInterface result;
            // This locks the dictionary object itself, while SetPortDawType and SendMessage lock
            // m_DawControlInterfacesLock, so readers here are not excluded by those writers.
            lock (m_DawControlInterfaces)
            {
                // A valid port with no protocol set is stored as null, so TryGetValue succeeds and
                // null comes back without an error trace; the trace fires only for keys never
                // added.
                if (!m_DawControlInterfaces.TryGetValue(portNum, out result))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "GetDawMidiInterface called with invalid portNum {0}", portNum);
                }
            }
            return result;
        }

        /// <summary>
        /// The control surface acts as a MIDI interface, receiving commands from the DAW to perform actions.
        /// SetPortDawType informs the control surface of the protocol being used so that it can decode messages from the DAW correctly.
        /// The DAW type sets the protocol handler, port behaviour (master or extender) and an optional handshaking procedure - if
        /// handshaking is used then the port behaviour should be set as master.
        /// </summary>
        /// <param name="portNum">1-based port number of IP MIDI connection</param>
        /// <param name="dawType">Type of DAW connected in that port</param>
        /// <param name="useHandshaking">
        /// <para>true - cycle OFF then ON control surface lights; false - lights reflect input from the DAW only</para>
        /// <para>Handshaking is a recovery process for the following scenario:</para>
        ///     A third-party control surface controls a DAW on the PC over Ethernet (IP MIDI).
        ///     The PC is then shut down and rebooted while both the control surface and the DAW are powered on.
        ///     When the PC reboots the DAW will send a reset message, causing the control surface to also perform a reset.
        ///     The problem: when the control surface is reset all its lamps are OFF, and as we (currently) only set lamps in response
        ///     to commands from the DAW then the control surface stays in that condition.
        /// Handshaking is a procedure for sequencing protocol set-up and initial port events so that the DAW will re-send setup information
        /// to the control surface after a time out.
        /// </param>
        public void SetPortDawType(int portNum, DawType dawType, bool useHandshaking = true)
        {
            if (!IsValidPortNumber(portNum))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "SetPortDawType passed invalid portNum {0}", portNum);
                return;
            }

            bool dawTypeChanged = false;
            // The master or extender role comes from the derived class and is read before any
            // state changes, so it is fixed into the new interface at creation time.
            bool isMaster = GetIsMasterPort(portNum);

            // Only the type check and update sit under the lock, so two calls for the same port
            // with different types can both go on to build and store interfaces.
            lock (m_DawPortTypesLock)
            {
                if (m_DawPortTypes[portNum] != dawType)
                {
                    dawTypeChanged = true;
                    m_DawPortTypes[portNum] = dawType;
                }

            }
            // Repeating the current type is a no-op, so the existing interface, its handshaking
            // state and its port configuration are kept as they are.
            if (!dawTypeChanged)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "SetPortDawType DAW control port {0} already set to {1} {2}.", portNum, dawType.ToDescription(), isMaster ? "Master" : "Extender");
                return;
            }

            IDawControlInterface dawControlInterface;

            // HUI is checked before MCU, so a type that reports both takes the HUI branch.
            if (dawType.IsHuiProtocolBased())
            {
                dawControlInterface = new HuiInterface(isMaster, useHandshaking);
            }
            else if (dawType.IsMcuProtocolBased())
            {
                dawControlInterface = new McuInterface(isMaster, dawType, useHandshaking);
            }
            else if (dawType == DawType.NoDaw)
            {
                // NoDaw is an expected value and goes quietly to the reset path below instead of
                // being reported.
                dawControlInterface = null;
            }
            else
            {
                // Any other unsupported type also falls into the reset path, but the new type has
                // already been stored in m_DawPortTypes above.
                dawControlInterface = null;
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Cannot create an IDawControlInterface for the protocol \"{dawType}\"");
                PriroraAssert.Assert(false, $"An IDawControlInterface cannot be created for {dawType}");
            }

            if (dawControlInterface == null)
            {
                // With no interface, the port is reset to DawControl mode instead of configured,
                // leaving no protocol handler attached.
                if (!TryResetPort(portNum, MidiPortMode.Daw))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"Could not reset the MidiPortMode of port number {portNum}");
                }
            }
            else
            {
                // The per-port action handler is installed before the port is configured, so
                // messages arriving once the port is live already have somewhere to go.
                dawControlInterface.DawProtocolHandler.InstallDawActionHandler(GetDawActionHandler(portNum));

                // If configuration fails, this only asserts; handshaking still starts and the
                // interface is still stored below.
                if (!TryConfigurePort(portNum, MidiPortMode.Daw, dawControlInterface.DawProtocolHandler))
                {
                    PriroraAssert.Assert(false, $"Failed to set IP MIDI port to {MidiPortMode.Daw}");
                }

                // Handshaking starts before the interface is published in the dictionary, so a
                // send in the meantime still reaches the previous interface.
                dawControlInterface.DawControlProtocolConnectionManager.StartConnectionHandshaking();
            }


            lock (m_DawControlInterfacesLock)
            {
                // Dispose of any existing interface
                (m_DawControlInterfaces[portNum] as IDisposable)?.Dispose();
                m_DawControlInterfaces[portNum] = dawControlInterface;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, "SetPortDawType set {0} to {1} {2}.", portNum, dawType.ToDescription(), isMaster ? "Master" : "Extender");
        }

        /// <summary>
        /// Enable or disable handshaking for a DAW port.
        /// </summary>
        /// <param name="portNum">1-based port number.</param>
        /// <param name="useHandshaking">True to use handshaking, false to disable handshaking.</param>
        public void SetUseHandshakingForDawPort(int portNum, bool useHandshaking)
        {
            if (!IsValidPortNumber(portNum))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "SetUseHandshakingForDawPort passed invalid portNum {0}", portNum);
                return;
            }

            IDawControlInterface dawControlInterface;
            lock (m_DawControlInterfacesLock)
            {
                // Direct indexing is used because the port number has already been validated and
                // every valid port was added as a key at construction.
                dawControlInterface = m_DawControlInterfaces[portNum];
            }

            if (dawControlInterface != null)
            {
                // This only changes whether the existing interface processes handshake messages;
                // it does not restart handshaking, and with NoDaw set it does nothing.
                dawControlInterface.DawControlProtocolConnectionManager.ShouldProcessHandshakeMessages = useHandshaking;
            }
        }

        /// <summary>
        /// Single override to send a message with full control over the port and channel numbers.
        /// </summary>
        /// <param name="portNum">1-index based port number.</param>
        /// <param name="portChannel">Zero-index based port channel.</param>
        /// <param name="dawControlMessage">Message to send.</param>
        /// <param name="value">Message value to send.</param>
        /// <param name="tallyExpected">A value which may be set true if the DAW tally is expected to follow</param>
        /// <param name="outgoingMessagePortBehaviour">Optional control of where to send messages for a given port.</param>
        public void SendMessage(int portNum, int portChannel, DawControlMessage dawControlMessage, DawControlValue value, out bool? tallyExpected, OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null)
        {
            OutgoingMessagePortBehaviour outgoingBehaviour;
            IReadOnlyList<int> portsToSendOn;

            // Work out target ports
            if (outgoingMessagePortBehaviour != null)
            {
                // An explicit behaviour from the caller overrides the one chosen by the port's
                // protocol handler.
                outgoingBehaviour = outgoingMessagePortBehaviour.Value;
            }
            else
            {
                // If not optionally specified, look it up via the DawProtocolHandler.
                IDawControlInterface dawControlInterface;
                lock (m_DawControlInterfacesLock)
                {
                    // Indexing here throws KeyNotFoundException for a port outside the constructed
                    // range, because SendMessage does not validate portNum.
                    dawControlInterface = m_DawControlInterfaces[portNum];
                }

                // With no protocol set on the port, the message goes only to the source port.
                outgoingBehaviour = dawControlInterface?.DawProtocolHandler.GetOutgoingMessagePortBehaviour(dawControlMessage) ?? OutgoingMessagePortBehaviour.SingleSourcePort;
            }

            // Build ports list
            IReadOnlyList<int> allPortsOnSameDaw = GetAllPortsOnSameDawAsPort(portNum);
            switch (outgoingBehaviour)
            {
                case OutgoingMessagePortBehaviour.SingleSourcePort:
                    portsToSendOn = new[] { portNum };
                    break;

                case OutgoingMessagePortBehaviour.MasterOnlyPort:
                    // Takes the first entry as the master, so GetAllPortsOnSameDawAsPort must list
                    // the master first and never return an empty list.
                    portsToSendOn = new[] { allPortsOnSameDaw[0] };
                    break;

                case OutgoingMessagePortBehaviour.AllPortsOnSameDaw:
                    portsToSendOn = allPortsOnSameDaw;
                    break;

                default:
                    // Unknown behaviours send nothing, and tallyExpected then comes back false.
                    portsToSendOn = Array.Empty<int>();
                    s_trace.TraceEvent(TraceEventType.Error, $"SendMessage got unsupported port behaviour {outgoingBehaviour}");
                    break;
            }

            // Send to Daw Control interface(s);
            SendMessageToInterfaces(portsToSendOn, portChannel, dawControlMessage, value, out tallyExpected);
        }

        private void SendMessageToInterfaces(IReadOnlyList<int> portsToSendOn, int portChannel, DawControlMessage dawControlMessage, DawControlValue value, out bool? tallyExpected)
        {
            // The result combines all ports: any true wins, otherwise one null makes it null,
            // otherwise it stays false. For replies false, null, true the result is true.
            tallyExpected = false;
            foreach (int portNum in portsToSendOn)
            {
                IDawControlInterface dawControlInterface = GetDawControlInterface(portNum);
                // Ports with no interface are skipped, so sending to a NoDaw port is silently
                // dropped.
                if (dawControlInterface != null)
                {
                    // Checked first so the interpolated string is only built when verbose tracing
                    // is on.
                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, $"SendMessageToInterfaces: sending out message {dawControlMessage} on port {portNum} channel {portChannel} with value {value}");
                    }
                    dawControlInterface.DawProtocolHandler.SendMessageToDaw(portChannel, dawControlMessage, value, out bool? tallyExpectedFromDaw);

                    // If set and true, update our output
                    if (tallyExpectedFromDaw == true)
                    {
                        tallyExpected = true;
                    }
                    // If not set yet, attempt to update our output
                    // This prevents a loss of a valid true on multiple channels
                    else if (tallyExpectedFromDaw == null && tallyExpected == false)
                    {
                        tallyExpected = null;
                    }
                }
            }

        }

        /// <summary>
        /// Gets the DawType which the specified port is set to (or DawType.NoDaw).
        /// </summary>
        /// <param name="portNum">1-based port number</param>
        /// <returns></returns>
        public DawType GetDawPortType(int portNum)
        {
            lock (m_DawPortTypesLock)
            {
                // Unlike SetPortDawType this does not validate, so an unknown port throws
                // KeyNotFoundException rather than returning NoDaw.
                return m_DawPortTypes[portNum];
            }
        }

        //
        // Protected functions/methods
        //

        #region Protected functions/methods

        /// <summary>
        /// Pass a value for which port we want to be a master port.
        /// </summary>
        /// <param name="portNum">1-based port number</param>
        /// <returns>True for path being a Master ports, false for Extender ports</returns>
        public abstract bool GetIsMasterPort(int portNum);

        /// <summary>
        /// Returns a list of output ports which can be used for sending a specificDAW message.
        /// </summary>
        /// <param name="portNum">1-based port mumber</param>
        /// <returns>1-based port numbers (i.e. 1-8)</returns>
        public abstract IReadOnlyList<int> GetAllPortsOnSameDawAsPort(int portNum);

        /// <summary>
        /// Implementers must handle the case where the port behaviour needs to be changed- for example, an editor might
        /// need to cycle a Midi port off, then on, to reset it in situations where an Open Sound Control server loses connection.
        /// Part of the startup protocol is the assigner informing interfaces which port to use.
        /// </summary>
        /// <param name="portNum">1-based port number.</param>
        /// <param name="mode">wanted mode for the port</param>
        /// <returns>true if successfully reset</returns>
        protected abstract bool TryResetPort(int portNum, MidiPortMode mode);

        /// <summary>
        /// Implementers must handle configuring  the port behaviour- for example, an editor might
        /// set up a Midi port, and tag ports as master or extender ports for certain DAWs.
        /// Part of the startup protocol is the assigner informing interfaces which port to use.
        /// </summary>
        /// <param name="portNum">1-based port number.</param>
        /// <param name="newMode">wanted mode for the port</param>
        /// <param name="midiInterface">wanted mode for the port</param>
        /// <returns>true if successfully configured</returns>
        protected abstract bool TryConfigurePort(int portNum, MidiPortMode newMode, IMidiInterface midiInterface);

        #endregion Protected functions/methods

        //
        // Constructors etc.
        //

        #region Constructors etc

        /// <summary>
        /// The single constructor sets the instance to access the singleton TheDawControlManager property.
        /// It also pre-populated the dictionaries mapping MIDI ports to handshakers used for DAW control.
        /// </summary>
        protected DawControlManager()
        {
            // A second construction only asserts; it still goes on to overwrite the singleton with
            // the newer instance.
            PriroraAssert.Assert(TheDawControlManager == null, "DawControlManager: There can be only one.");

            // The singleton is published before the dictionaries are filled, so code that reaches
            // it through TheDawControlManager during construction sees empty maps.
            TheDawControlManager = this;

            // Every valid port gets a key in all three dictionaries, which lets the rest of the
            // class index them directly once a port number is in range.
            foreach (int portNum in AssignerRegularityHelper.AllRegulars(AssignerRegularity.DawControlMidiPort1))
            {
                m_DawPortTypes[portNum] = DawType.NoDaw;
                m_DawControlInterfaces[portNum] = null;
                // Action handlers are created once and never replaced, so callbacks registered on
                // them survive protocol changes on the port.
                m_DawActionHandlers[portNum] = new CallbackDawActionHandler(this, portNum);
            }
        }

        /// <summary>
        /// Checks validity of the port number passed (statically accessible).
        /// </summary>
        /// <param name="portNumber">1-index based MIDI port number</param>
        /// <returns>true if valid</returns>
        protected static bool IsValidPortNumber(int portNumber) =>
                    portNumber >= AssignerRegularityHelper.Min(AssignerRegularity.DawControlMidiPort1) && portNumber <= AssignerRegularityHelper.Max(AssignerRegularity.DawControlMidiPort1);


        #endregion Constructors etc

        #region Private data members

        /// <summary>
        /// Sets the default behaviour of handshaking - set on by default because OSC testing shows
        /// that unless we handshake, there is a strong chance that lamps will not show in response
        /// to messages from the DAW, particularly the button tallies.
        /// </summary>
        public const bool UseHandshakingDefaultValue = true;

        private const MidiPortMode DawControlPortMode = MidiPortMode.Daw;

        /// <summary>
        /// Dictionaries set up on construction, the key in all cases being a 1-based
        /// index for MIDI ports (range 1-8).
        /// </summary>
        private readonly Dictionary<int, CallbackDawActionHandler> m_DawActionHandlers = new Dictionary<int, CallbackDawActionHandler>();
        /// <summary>
        /// Shares its lock with the m_DawControlInterfacesLock object except in
        /// GetDawControlInterface, which locks the dictionary itself.
        /// </summary>
        private readonly Dictionary<int, IDawControlInterface> m_DawControlInterfaces = new Dictionary<int, IDawControlInterface>();
        private readonly object m_DawControlInterfacesLock = new object();
        private readonly Dictionary<int, DawType> m_DawPortTypes = new Dictionary<int, DawType>();
        private readonly object m_DawPortTypesLock = new object();

        #endregion Private data members
    }
}
