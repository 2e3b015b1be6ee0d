/*
 * Forwards route changes of registered DSP destinations to a single handler. When DSP route names
 * change, it asks every registered destination's input route monitor to rebroadcast its routes, so
 * the handler receives them again. The constructor fetches the DspSignalRouter from the device
 * services and subscribes to the name-change notifier. RegisterRoutingDest then adds a destination
 * to a shared list and subscribes to that destination's monitor.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.ConsoleIO;
using PRIRORA.DspIO;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;

namespace PRIRORA.ConsoleRouting.RemoteClientSupport
{
    public sealed class DspDestRouteNamesRefresher : IHandlesDspRouteNameChanges
    {
        public interface IHandler
        {
            void ProcessDspDestRoutes(RoutesEventArgs<IDspDest> args);
        }

        private readonly List<IDspDest> clientDspDests = new List<IDspDest>();
        private readonly DspSignalRouter routerMaster;
        private readonly IHandler m_handler;

        internal DspDestRouteNamesRefresher(IHandler handler)
        {
            PriroraAssert.Assert(handler != null, "handler is null");
            m_handler = handler;
            routerMaster = DeviceEnvironment.Instance.Services.Get<DspSignalRouter>();
            PriroraAssert.Assert(routerMaster != null, "m_dspSignalRouter is null");
            DspRouteNamesChangeNotifier.AddHandler(this);
        }

        public void RegisterRoutingDest(IDspDest dspDest)
        {
            PriroraAssert.Assert(dspDest != null, "dspDest != null");

            // The list is locked because name-change notifications enumerate it, possibly from
            // another thread.
            lock (clientDspDests)
            {
                // Duplicates are not rejected: registering the same destination twice adds a
                // second entry, so each rebroadcast runs for it twice.
                clientDspDests.Add(dspDest);
            }
            DomainRoutesMonitor<IDspDest> monitor = routerMaster.GetInputRouteMonitor(dspDest);
            PriroraAssert.Assert(monitor != null, "monitor != null");
            monitor.RoutesChanged += DspDestRoutesChanged;
        }

        void IHandlesDspRouteNameChanges.HandleDspRouteNameChanges(Address[] names)
        {
            lock (clientDspDests)
            {
                // Monitors are looked up again for each destination rather than cached. The names
                // argument is not consulted, so any name change rebroadcasts every registered
                // destination.
                foreach (DomainRoutesMonitor<IDspDest> monitor in clientDspDests.Select(routerMaster.GetInputRouteMonitor))
                {
                    monitor.BroadcastRoutes();
                }
            }
        }

        private void DspDestRoutesChanged(object sender, RoutesEventArgs<IDspDest> e)
        {
            m_handler.ProcessDspDestRoutes(e);
        }
    }
}
