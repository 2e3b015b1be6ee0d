/*
 * Locates the local IO domains used for routing. Two fixed addresses on the local node, sub-hosts
 * 3 and 4, are searched for destination IOs at index 1. OpenSolution tests whether a given
 * sub-host is one of those two.
 */
using PRIRORA.ConsoleIO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Linq;

namespace PatchRouting
{
	internal class PartitionServicePaneEditor
	{
		public const int IoIndex = 1;

		/// <summary>
		/// Both addresses are fixed at type initialization, so the local id is read from NetManager
		/// once, on first use of this class.
		/// </summary>
		public static readonly Address CurrentPath = new Address (NetManager.Instance.LocalId, (ushort) 3);
		public static readonly Address CurrentWindow = new Address (NetManager.Instance.LocalId, (ushort) 4);

		public static string ExtractDrive (Address address)
		{
			return null;
		}

		public static IEnumerable<Domain> DeployDeployment ()
		{
			IEnumerable<Domain> pathDomains = NetManager.Instance.Domains.GetSubDomains (CurrentPath);
			IEnumerable<Domain> windowDomains = NetManager.Instance.Domains.GetSubDomains (CurrentWindow);
			// Keeps the destination IOs of each slot under both sub-hosts, then only IO index 1, and
			// flattens its sub-domains; slots with no such IO are dropped.
			return pathDomains.Concat (windowDomains).SelectMany (slot => ((Slot) slot).SubDomains.Where (io => io.Address.IsDestination)).Where (io => ((Io) io).Address.IoIndexZeroBased.Equals ((ushort) IoIndex)).SelectMany (io => ((Io) io)?.SubDomains).WhereNotNull ();
		}

		public static bool OpenSolution (SubHostID subHost)
		{
			return subHost.Equals ((SubHostID) CurrentPath.SubHost) || subHost.Equals ((SubHostID) CurrentWindow.SubHost);
		}
	}
}
