using PRIRORA.ConsoleIO;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using SyncCardAdapter;
using PRIRORA.Severity;
using Options;
using PRIRORA.SyncCardAdapterLib.Midi;
using PRIRORA.SyncCardInterface;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.NetworkTypes;
using System;
using System.ComponentModel.Composition;

namespace PRIRORA.SyncCardAdapterLib
{
    /// <summary>
    /// Adapter for a Sync Card communication channel of a Surface.
    /// </summary>
    public sealed class SyncCardAdapter : IDisposable
    {
        public SyncCardAdapter(SurfaceId surfaceId, SubHostID gpioSubHostId, SubHostID midiSubHostId)
        {
            m_SurfaceId = surfaceId;
            m_GpioSubHostId = gpioSubHostId;
            m_MidiSubHostId = midiSubHostId;

            // Create sub-adapters.
            m_MidiPort = new MidiPort(this);
            m_GpioPort = new GpioPair(this);
            m_TimecodePort = new TimecodePort(GetNameForMidiMsg(), this);
        }

        /// <summary>
        /// Sync Card for this communication channel of a surface.
        /// The sync card may be proxy if there is no card for it yet.
        /// </summary>
        public ISyncCard SyncCard { get { return m_syncCard; } }

        /// <summary>
        /// Id of Surface to which this adapter is connected.
        /// </summary>
        public SurfaceId SurfaceId { get { return m_SurfaceId; } }

        /// <summary>
        /// This method is called when we discover a new sync card is available for this
        /// communication channel. In this case, put the new sync card in place and
        /// register our routable IO.
        /// </summary>
        public void RegisterCard(ISyncCard syncCard)
        {
            // Only one card may be registered per adapter; a second call would hook the port
            // handlers to the events a second time.
            PriroraAssert.Assert(m_syncCard == null);

            m_syncCard = syncCard;

            // Handlers are attached before the detection check, so data arriving right after
            // registration reaches the ports.
            m_syncCard.RawMidiDataArrived += m_MidiPort.InputDriver.OnRawMidiDataArrived;
            m_syncCard.GpiInputDataArrived += m_GpioPort.ResolveTreeNode.FindActivity;
            m_syncCard.TimecodeDataArrived += m_TimecodePort.HandleTimecodeData;
            m_syncCard.SyncCardDetected += SyncCard_SyncCardDetected;
            // If the card is already detected, the SyncCardDetected event may not fire again, so
            // settings are copied here. If it is not detected, the copy waits for that event.
            if (m_syncCard.SyncCardIsDetected)
            {
                CopySyncCardIoSettings();
            }
        }

        /// <summary>
        /// This is the handler that is called when we discover that our ISyncCard proxy has been
        /// replaced with a real ISyncCard. Copy over settings in our local variables to the sync
        /// card.
        /// </summary>
        /// <param name="sender">ISyncCard proxy
        /// that sent us this notification.</param>
        /// <param name="args">Event arguments (no relevant info).</param>
        void SyncCard_SyncCardDetected(object sender, EventArgs args)
        {
            CopySyncCardIoSettings();
        }

        /// <summary>
        /// Marks the card as available and retries registration. It is reached both from
        /// RegisterCard and from the detection event, and the m_isRegistered guard keeps the second
        /// call harmless.
        /// </summary>
        private void CopySyncCardIoSettings()
        {
            m_syncCardIsAvailable = true;
            RegisterIoNetIOITokens();
        }

        static string GetNameForMidiMsg()
        {
            return Options.Options.IsBroadcastFamily
                ? "External"
                : "Internal";
        }

        /// <summary>
        /// This function is called at application startup in an order that the
        /// IoEnvironment object has been loaded but no MIDI I/O has been created
        /// yet. The first time this happens (for the name space), we connect the
        /// MIDI port as routable IO with the Routing Engine using the name space.
        /// </summary>
        /// <param name="environment">I/O environment.</param>
        /// <param name="forceRegistration">When true, force registration of our
        /// routable IO.</param>
        public void InstallEnvironmentAndTryRegisterRoutableIO(IEnvironment environment, bool forceRegistration)
        {
            // The environment is kept even when registration cannot happen yet, so a later card
            // detection or forced registration can still register using it.
            PriroraAssert.Assert(environment != null, "m_environment != null");

            m_environment = environment;
            // The force flag is only ever set, never cleared. A later call with false does not
            // undo an earlier forced request.
            if (forceRegistration)
            {
                m_forceRegistration = true;
            }

            RegisterIoNetIOITokens();
        }

        /// <summary>
        /// This is called by DRE after Ip or Ip+ has been registered as IO that
        /// can be connected with the routing engine
        /// </summary>
        public void ForceRegistrationOfRoutableIO()
        {
            m_forceRegistration = true;

            RegisterIoNetIOITokens();
        }

        /// <summary>
        /// Registration happens at most once. It needs an environment, plus either a forced request
        /// or an available card.
        /// </summary>
        void RegisterIoNetIOITokens()
        {
            if (!CanRegisterRoutableIo())
            {
                return;
            }

            // The flag is checked and set under the lock so that concurrent callers cannot both
            // register. It is set before the ports register, so if port registration throws, it is
            // not retried.
            lock (m_isRegisteredLock)
            {
                if (m_isRegistered)
                {
                    return;
                }
                m_isRegistered = true;
            }

            // MIDI is registered before GPIO. The timecode port is not registered as routable IO
            // here.
            m_MidiPort.RegisterRoutableIO(m_environment, SubHostLookup.Instance.GetSubHost(m_MidiSubHostId));

            m_GpioPort.FormatPciture(m_environment, SubHostLookup.Instance.GetSubHost(m_GpioSubHostId));
        }

        /// <summary>
        /// A missing environment always blocks registration, even when registration is forced.
        /// </summary>
        bool CanRegisterRoutableIo()
        {
            if (m_environment == null)
            {
                return false;
            }

            if (m_forceRegistration)
            {
                return true;
            }

            return m_syncCardIsAvailable;
        }

        /// <summary>
        /// Tell the adapter environment how the sync card is configured.
        /// </summary>
        /// <param name="environment">I/O environment.</param>
        /// <param name="syncCardAvailable">Flag indicating if there is a sync card available.</param>
        public void ConfigureSyncCardIO(IEnvironment environment, bool syncCardAvailable)
        {
            PriroraAssert.Assert(environment != null);

            // A present card is reported as FullyReachable; otherwise the ports are reported as
            // Online only.
            NetworkStatus networkStatus = syncCardAvailable
                ? NetworkStatus.FullyReachable
                : NetworkStatus.Online;

            m_MidiPort.SetNetStatus(environment, SubHostLookup.Instance.GetSubHost(m_MidiSubHostId), networkStatus);
            m_GpioPort.CopyActivity(environment, SubHostLookup.Instance.GetSubHost(m_GpioSubHostId), networkStatus);
        }

        public void ResetAllGpiOutputs()
        {
            m_GpioPort.PublishQueue.ResetAll();
        }

        public void Show(string preamble)
        {
            Console.WriteLine(string.Format("{0}Surface ID: {1}", preamble, SurfaceId));
            Console.WriteLine(preamble + "Sync card registered: " + (m_syncCard != null ? "Yes" : "No"));
            Console.WriteLine(preamble + "MIDI port:");
            m_MidiPort.Show(preamble + "  ");
            Console.WriteLine(preamble + "GPIO port:");
            m_GpioPort.DeployAddin(preamble + "  ");
            Console.WriteLine(preamble + "Timecode port:");
            m_TimecodePort.Show(preamble + "  ");
        }

        /// <summary>
        /// Only the MIDI and GPIO ports are disposed. Handlers attached to the sync card events are
        /// not detached here.
        /// </summary>
        public void Dispose()
        {
            m_MidiPort.Dispose();
            m_GpioPort.Dispose();
        }

        private ISyncCard m_syncCard;
        private readonly MidiPort m_MidiPort;
        private readonly GpioPair m_GpioPort;
        private readonly TimecodePort m_TimecodePort;
        private readonly SubHostID m_GpioSubHostId;
        private readonly SubHostID m_MidiSubHostId;
        private readonly SurfaceId m_SurfaceId;
        private IEnvironment m_environment;
        private bool m_syncCardIsAvailable;
        private bool m_isRegistered;
        private bool m_forceRegistration;
        private readonly object m_isRegisteredLock = new object();
    }
}
