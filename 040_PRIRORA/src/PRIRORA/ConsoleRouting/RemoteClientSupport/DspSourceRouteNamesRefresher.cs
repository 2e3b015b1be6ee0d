/*
 * Keeps a list of registered DSP sources, forwards each source's route changes to one handler, and
 * re-broadcasts the routes of every registered source whenever route names change. The constructor
 * takes the signal router from the device services and registers with DspRouteNamesChangeNotifier,
 * so the router must be available before an instance is built. RegisterRoutingSource both records
 * the source and subscribes to its output route monitor. The source list is locked both when
 * adding and when iterating.
 */
#region Using directives
using System.Collections.Generic;
using System.Linq;

using PRIRORA.DspIO;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;

using PRIRORA.ConsoleIO;

#endregion

namespace PRIRORA.ConsoleRouting.RemoteClientSupport
{
	public sealed class DspSourceRouteNamesRefresher : IHandlesDspRouteNameChanges
	{
		#region IDspSourceRouteNamesHandler

		/// <summary>
		///     This interface is implemented by classes wishing to handle route changes
		///     from DspSourceRouteNamesRefresher instances.
		/// </summary>
		public interface IHandler
		{
			/// <summary>
			///     Process the routes of a DSP source
			/// </summary>
			/// <param name="args">The RoutesEventArgs of the DSP source</param>
			void ProcessDspSourceRoutes(RoutesEventArgs<IDspSource> args);
		}
		#endregion

		#region Public
		public void RegisterRoutingSource(IDspSource dspSource)
		{
			PriroraAssert.Assert(dspSource != null, "dspSource != null");
			lock (m_dspSources)
			{
				m_dspSources.Add(dspSource);
			}

			// The source is added under the lock, but the monitor subscription happens outside it.
			// Registering the same source twice adds it twice and subscribes twice, so its route
			// changes reach the handler twice.
			var monitor = m_dspSignalRouter.GetOutputRouteMonitor(dspSource);
			PriroraAssert.Assert(monitor != null, "monitor != null");
			monitor.RoutesChanged += OnRoutesChanged;
		}
		#endregion

		#region Initialisation
		private readonly DspSignalRouter m_dspSignalRouter;
		private readonly IHandler m_handler;
		private readonly List<IDspSource> m_dspSources = new List<IDspSource>();

		public DspSourceRouteNamesRefresher(IHandler handler)
		{
			PriroraAssert.Assert(handler != null, "handler is null");

			m_handler = handler;

			m_dspSignalRouter = DeviceEnvironment.Instance.Services.Get<DspSignalRouter>();
			PriroraAssert.Assert(m_dspSignalRouter != null, "m_dspSignalRouter is null");

			DspRouteNamesChangeNotifier.AddHandler(this);
		}

		#endregion

		#region IDspRouteNamesHandler Implementation
		void IHandlesDspRouteNameChanges.HandleDspRouteNameChanges(Address[] addresses)
		{
			lock (m_dspSources)
			{
				// Every registered source is mapped back to its output route monitor through the
				// router and told to broadcast its routes, whichever addresses changed.
				foreach (DomainRoutesMonitor<IDspSource> monitor in m_dspSources.Select(m_dspSignalRouter.GetOutputRouteMonitor))
				{
					monitor.BroadcastRoutes();
				}
			}
		}
		#endregion

		#region Private

		private void OnRoutesChanged(object sender, RoutesEventArgs<IDspSource> e)
		{
			m_handler.ProcessDspSourceRoutes(e);
		}
		#endregion


	}
}
