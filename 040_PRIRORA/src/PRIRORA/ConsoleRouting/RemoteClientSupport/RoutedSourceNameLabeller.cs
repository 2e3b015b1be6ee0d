/*
 * Tracks the display name of the domain whose source is routed to one DSP destination, and raises
 * RoutedSourceNameChanged only when that name changes. The constructor registers the destination
 * with a new DspDestRouteNamesRefresher, whose route reports come into ProcessDspDestRoutes.
 * There, the first route's source address is turned into a domain display name and cached. Until
 * the first report, and whenever nothing is routed, the name is the empty string.
 */
using System;
using PRIRORA.ConsoleIO;

using PRIRORA.AssignerLib;
using PRIRORA.DspIO;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;

namespace PRIRORA.ConsoleRouting.RemoteClientSupport
{
    public class RoutedSourceNameLabeller : DspDestRouteNamesRefresher.IHandler
    {
		#region Initialisation

		public RoutedSourceNameLabeller(IDspDest dspDest)
		{
			PriroraAssert.Assert(dspDest != null, "dspDest is null.");

			new DspDestRouteNamesRefresher(this).RegisterRoutingDest(dspDest);
		}

		#endregion

		#region RoutedSourceNameChanged event
		public event EventHandler RoutedSourceNameChanged;

		private void OnRoutedSourceNameChanged()
		{
			// Copying the delegate first means a handler removed after the null check cannot leave
			// a null to invoke.
			EventHandler @event = RoutedSourceNameChanged;
			if (@event != null)
			{
				@event(this, EventArgs.Empty);
			}
		}

		#endregion

		#region IDspDestRouteNamesHandler
		private static readonly Address NoRoutedAddress = Address.FullyMasked;

		private static Address GetRoutedAddress(Route[] routes)
		{
			PriroraAssert.Assert(routes != null, "routes is null");

			// Only the first route is used. No routes gives the fully masked address, which
			// GetRoutedDomainName maps to an empty name.
			return routes.Length == 0 ? NoRoutedAddress : routes[0].Source.Address;
		}

		private static string GetRoutedDomainName(Address routedAddress)
		{
			var routedDomainName = string.Empty;
			if (!routedAddress.Equals(NoRoutedAddress))
			{
				var domainDisplayName = DomainDisplayNameGenerator.BuildPhysicalDomainName(routedAddress, false);
				if (domainDisplayName != null)
				{
					routedDomainName = domainDisplayName.DisplayDomainName();
				}
			}
			PriroraAssert.Assert(routedDomainName != null, "routedDomainName is null");

			return routedDomainName;
		}

		private string m_lastRoutedSourceDomainName = string.Empty;

		public string GetRoutedSourceName()
		{
			PriroraAssert.Assert(m_lastRoutedSourceDomainName != null, "m_lastRoutedSourceDomainName is null.");

			return m_lastRoutedSourceDomainName;
		}

		private void UpdateRoutedSourceName(Address routedAddress)
		{
			string routedDomainName = GetRoutedDomainName(routedAddress);
			// string.Equals compares ordinally, so any difference, even in case alone, raises the
			// event, while an identical name does not.
			if (string.Equals(routedDomainName, m_lastRoutedSourceDomainName))
			{
				return;
			}

			m_lastRoutedSourceDomainName = routedDomainName;

			OnRoutedSourceNameChanged();
		}

		void DspDestRouteNamesRefresher.IHandler.ProcessDspDestRoutes(RoutesEventArgs<IDspDest> eventArgs)
		{
			UpdateRoutedSourceName(GetRoutedAddress(eventArgs.Routes));
		}

		#endregion
    }
}
