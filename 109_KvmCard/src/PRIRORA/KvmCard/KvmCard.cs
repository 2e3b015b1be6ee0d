using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using KvmCard;

namespace PRIRORA.KvmCard
{
    /// <summary>For controlling physical and emulated KVM cards.</summary>
    public abstract class KvmCard
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("KvmCard");
        private readonly string m_serial;

        private KvmCardGpio m_kvmCardGpio;

        /// <summary>The most recent KVM function sent to the KVM card, for inspection of KVM card sub-component states</summary>
        protected KvmFunctions m_lastSentKvmFunctions;
        
        /// <summary>Gets the serial number of the KVM card.</summary>
        /// <value>The serial number of the KVM card.</value>
        public string Serial { get { return m_serial; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="KvmCard" /> class.
        /// </summary>
        /// <param name="serial">The serial number of the card.</param>
        protected KvmCard(string serial)
        {
            m_serial = serial;
        }

        /// <summary>Gets the KvmCardGpio manager.</summary>
        /// <value>The KvmCardGpio manager.</value>
        internal KvmCardGpio KvmCardGpioPort { get { return m_kvmCardGpio; } set { m_kvmCardGpio = value; } }

        /// <summary>
        /// Displays the KVM card summary information.
        /// </summary>
        public virtual void Show(string preamble)
        {
            Console.WriteLine("{0}Serial: {1}", preamble, Serial);

            // KvmCardGpioPort must already be set, as there is no null check here.
            KvmCardGpioPort.ShowInputStates(preamble);
            KvmCardGpioPort.ShowOutputStates(preamble);
            Console.WriteLine("{0}Last KVM function sent to card: {1}", preamble, m_lastSentKvmFunctions);
            // Reads the firmware version from the manager's shared updater, not from this card.
            Console.WriteLine("{0}Firmware Current Version: {1}",
                preamble, Singleton<KvmCardManager>.Instance.KvmCardFirmwareUpdater.CurrentVersion);

        }

        /// <summary>
        /// Concrete cards decide how GPI data requests, KVM state requests and KVM functions reach
        /// the hardware.
        /// </summary>
        internal abstract void ListEmulator(bool showOnTerminal);
        internal abstract void DeployView();
        internal abstract bool EditXmlFile(KvmFunctions functions);

        /// <summary>Assigns to server.</summary>
        /// <param name="surfaceId">The surface id.</param>
        internal void AssignToServer(SurfaceId surfaceId)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "AssignToServer: Assign to server called for Surface ID {0}", surfaceId);
            // The GPIO manager assigns only once, so repeat calls only add a trace line.
            KvmCardGpioPort.AssignToServer(surfaceId);
        }
    }
}
