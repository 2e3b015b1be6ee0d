using PRIRORA.ConsoleIO;
using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.CmdInterp;
using Options;
using PRIRORA.SyncCardAdapterLib;
using PRIRORA.SyncCardInterface;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.SyncCardAdapterLib
{
    /// <summary>
    /// MEF component for the harness and DAE so we can start the adapter coming
    /// on.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    internal class SyncCardAdapterManagerMefLoader : ServerBootstrapComponent
    {
        private readonly IEnvironment m_environment;

        [ImportingConstructor]
        private SyncCardAdapterManagerMefLoader([Import] IEnvironment environment)
        {
            m_environment = environment;
            // The load runs inside the importing constructor, so the environment is installed as
            // soon as MEF composes this component.
            Load();
        }

        private void Load()
        {
            SyncCardAdapterManager.Instance.InstallEnvironmentAndTryRegisterAllIO(m_environment);
        }
    }

    public class SyncCardAdapterManager : Singleton<SyncCardAdapterManager>
    {
        public SyncCardAdapterManager()
        {
            // Only one adapter is created, for surface 1 with the default connectivity mode. Card
            // registrations for any other surface id only trace an error.
            lock (m_IoRegistry)
            {
                // Create adapter for Surface #: 1.
                SyncCardAdapter syncCardAdapter = new SyncCardAdapter(new SurfaceId(ConnectivityMode.Internal, 1), m_FrontPanelGpiSubHostId, m_FrontPanelMidiSubHostId);
                m_IoRegistry.Add(syncCardAdapter.SurfaceId, syncCardAdapter);
            }

            AddCommands();
        }

        /// <summary>
        /// Find the adapter for the given Surface id and register the sync card with that adapter.
        /// </summary>
        /// <param name="surfaceId">Surface id.</param>
        /// <param name="syncCard">Sync card to use with this Surface.</param>
        public void FindAdapterAndRegisterCard(SurfaceId surfaceId, ISyncCard syncCard)
        {
            // The registry lock is held while RegisterCard runs. This covers its settings copy and
            // any routable IO registration it triggers.
            lock (m_IoRegistry)
            {
                SyncCardAdapter syncCardAdapter;
                if (m_IoRegistry.TryGetValue(surfaceId, out syncCardAdapter))
                {
                    syncCardAdapter.RegisterCard(syncCard);
                }
                else
                {
                    m_tracer.TraceEvent(TraceEventType.Error, 0, string.Format("FindProxyAndRegisterCard: No card for Surface with ID {0}", surfaceId));
                }
            }
        }

        /// <summary>
        /// The adapters are copied out under the lock and reset outside it, so the registry lock is
        /// not held while the GPIO output queues are reset.
        /// </summary>
        public void ClearAllGpos(object sender, EventArgs args)
        {
            List<SyncCardAdapter> adaptersToReset;
            lock (m_IoRegistry)
            {
                // Already in an app level Sync Lost lock when this called.
                adaptersToReset = m_IoRegistry.Values.ToList();
            }
            foreach (SyncCardAdapter syncCardAdapter in adaptersToReset)
            {
                syncCardAdapter.ResetAllGpiOutputs();
            }
        }

        /// <summary>
        /// This function is called at application startup in an order that the
        /// IoEnvironment object has been loaded but no MIDI I/O has been created
        /// yet. The first time this happens (for the name space), we connect the
        /// MIDI port as routable IO with the Routing Engine using the name space.
        /// </summary>
        /// <param name="environment">I/O environment.</param>
        public void InstallEnvironmentAndTryRegisterAllIO(IEnvironment environment)
        {
            // The environment is stored before adapters are visited, so ConfigureAllSyncCardIO
            // works after this point even if no adapter registered.
            m_environment = environment;
            // When TCM is not supported, registration is forced, so IO is registered as soon as
            // the environment exists, without waiting for a card.
            var forceRegistration = !Options.Options.SupportsTcm;  // Rosedale style, always force registration.
            lock (m_IoRegistry)
            {
                foreach (KeyValuePair<SurfaceId, SyncCardAdapter> kvp in m_IoRegistry)
                {
                    kvp.Value.InstallEnvironmentAndTryRegisterRoutableIO(m_environment, forceRegistration);
                }
            }
        }

        /// <summary>
        /// This method handles the pre-registration of Gpio acknowledgements with the
        /// routing engine. This must occur before the completion of DRE parsing.
        /// </summary>
        /// <param name="preRegisterdGpioNumbers">collection of Gpio output numbers that should
        /// be pre-registered with the IO subsystem.</param>
        public void HandleGpioPreRegisteredToIoNet(IEnumerable<short> preRegisterdGpioNumbers)
        {
            PriroraAssert.Assert(preRegisterdGpioNumbers != null);
            lock (m_IoRegistry)
            {
                // An adapter is matched when its surface ConnectionIndex appears among the GPIO
                // numbers. With the single adapter, only a collection containing 1 forces
                // registration. An empty collection changes nothing.
                foreach (KeyValuePair<SurfaceId, SyncCardAdapter> kvp in m_IoRegistry.Where(holder => preRegisterdGpioNumbers.Contains(holder.Key.ConnectionIndex)))
                {
                    kvp.Value.ForceRegistrationOfRoutableIO();
                }
            }
        }

        /// <summary>
        /// Tell all the adapters how the sync cards are configured.
        /// </summary>
        /// <param name="syncCardAvailable">Flag indicating if there is a sync card available.</param>
        public void ConfigureAllSyncCardIO(bool syncCardAvailable)
        {
            // Calls made before the environment is installed are silently dropped and not replayed
            // later.
            if (m_environment == null)
            {
                return;
            }
            lock (m_IoRegistry)
            {
                foreach (KeyValuePair<SurfaceId, SyncCardAdapter> kvp in m_IoRegistry)
                {
                    kvp.Value.ConfigureSyncCardIO(m_environment, syncCardAvailable);
                }
            }
        }

        private void AddCommands()
        {
            var cmdLevel = new CmdLevel(nameof(SyncCardAdapterManager), "Manages the Sync Card adapters");
            cmdLevel.AddCmd(new Cmd("Show", "Show information on adapter managers we have created.", Show));
            Singleton<Interp>.Instance.AddCmd(cmdLevel);
        }

        private void Show()
        {
            Console.WriteLine("Sync Card Adapters:");
            lock (m_IoRegistry)
            {
                foreach (KeyValuePair<SurfaceId, SyncCardAdapter> kvp in m_IoRegistry)
                {
                    Console.WriteLine(string.Format("  Adapter for {0}", kvp.Key));
                    kvp.Value.Show("    ");
                }
            }
        }

        private IEnvironment m_environment;
        private static readonly SeverityTraceSource m_tracer = new SeverityTraceSource(nameof(SyncCardAdapterManager));
        private readonly Dictionary<SurfaceId, SyncCardAdapter> m_IoRegistry = new Dictionary<SurfaceId, SyncCardAdapter>();
        /// <summary>
        /// In the broadcast family the adapter uses the front panel GPI sub host; otherwise it uses
        /// the primary GPI. This console's sub hosts hold one for both: Gpi, the internal GPIO.
        /// </summary>
        private static readonly SubHostID m_FrontPanelGpiSubHostId = Options.Options.IsBroadcastFamily ? SubHostID.Gpi : SubHostID.Gpi;
        /// <summary>
        /// Outside the broadcast family, the MIDI port is given the front panel timecode sub host
        /// id. This console's sub hosts hold one for both: Midi.
        /// </summary>
        private static readonly SubHostID m_FrontPanelMidiSubHostId = Options.Options.IsBroadcastFamily ? SubHostID.Midi : SubHostID.Midi;
    }
}
