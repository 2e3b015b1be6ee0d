using System;
using System.Linq;
using PRIRORA.Routing.Remote.Querying;
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.ClientServices.Querying
{
	public static class ResultExtensions
	{
		/// <summary>
		/// Defines which domain names correspond with nested content.
		/// </summary>
		/// 
		private static readonly HashSet<string> collapsibleDomainNames = new System.Collections.Generic.HashSet<string> () { 
			"Audio",
			"Gpi",
			"Input",
			"Output"
		};

		/// <summary>
		/// Determines whether the given destinatino addresses a group of levels.
		/// </summary>
		/// 
		/// <param name="domain"></param>
		/// 
		/// <returns></returns>
		public static bool IsCollapsible (this Domain domain)
		{
			PriroraAssert.Assert (domain != null, "domain != null");

			// Names match exactly and are case-sensitive, using the default string comparer.
			var isListedAsCollapisble = ResultExtensions.collapsibleDomainNames.Contains (domain.Name);
			// While ConnectDevice is set, no domain is collapsible, whatever its name or address.
			if (!global::RoutingEngine.ClientServices.QuerySettings.ConnectDevice)
				return domain.Address.QualifiedTo == Qualification.Slot || isListedAsCollapisble;
			else
				return false;
		}

		/// <summary>
		/// Creates RoutingQueryResults for the given DomainGroup.
		/// </summary>
		/// 
		/// <param name="domainGroup"></param>
		/// 
		/// <param name="nestedResults"></param>
		/// 
		/// <returns></returns>
		public static RoutingQueryResult BuildQueryResult (this DomainGroup domainGroup, List<RoutingQueryResult> nestedResults)
		{
			PriroraAssert.Assert (domainGroup != null, "domainGroup != null");

			// A group entry has no address of its own (fully masked), always reports online and
			// complete, and takes its collapsibility from the same ConnectDevice switch as
			// IsCollapsible.
			return new RoutingQueryResult {
				Address = Address.FullyMasked,
				DisplayName = domainGroup.Name,
				IoStyle = NetworkTypes.RoutingAssignerArgs.IoStyle.None,
				IsOnline = true,
				IsCollapsible = !global::RoutingEngine.ClientServices.QuerySettings.ConnectDevice,
				IsHidden = false,
				ArrangementOfNested = Arrangement.Category,
				Nested = nestedResults,
				IsComplete = true
			};
		}
	}
}
