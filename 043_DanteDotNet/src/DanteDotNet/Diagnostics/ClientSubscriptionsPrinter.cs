/*
 * Prints client subscriptions to the console as a table with columns for device, channel, receive
 * status, validity, instance id, reachable networks and local addresses. ConnectDevice handles the
 * empty case with a message; otherwise it prints the count, then rows grouped by device and sorted
 * by channel, using the one static table definition shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;
using CmdBase       = PRIRORA.CmdInterp.CmdBase;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Network;
using static PRIRORA.CmdInterp.OutputFormatting.OutputFormattingExtensions;
using static PRIRORA.CmdInterp.OutputFormatting.ColumnDefinition<DanteFacade.ConMon.ClientSubscription>;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Draws the client subscriptions table.
	/// </summary>
	internal sealed class ClientSubscriptionsPrinter
	{
		static readonly Tabulator<ClientSubscription> SubscriptionTable =
			new Tabulator<ClientSubscription>
			(
				new ColumnDefinition<ClientSubscription>( "device",     cs => cs.DeviceName ),
				new ColumnDefinition<ClientSubscription>( "channel",    cs => cs.Channel ),
				new ColumnDefinition<ClientSubscription>( "status",     cs => cs.RxStatus ),
				new ColumnDefinition<ClientSubscription>( "valid",      cs => cs.IsValid.ToCheckMarkString() ),
				new ColumnDefinition<ClientSubscription>( "inst. id",   cs => cs.InstanceId ),
				Build<MultiNetworkEndpoint>( "availability",    cs => cs.Addresses, ep => GetAvailableNetworks( ep ).AsString( false, false, " " ), null ),
				Build<MultiNetworkEndpoint>( "local addresses", cs => cs.Addresses, ep => ep.Addresses.AsString( false, true, " " ),          null )
			);
		
		/// <summary>
		/// Bit 1 of the mask selects the primary network and bit 2 the secondary, so a mask of 3
		/// yields both in that order and a mask of 0 yields neither.
		/// </summary>
		private static IEnumerable<NetworkId> GetAvailableNetworks( MultiNetworkEndpoint endpoint )
		{
			var mask = endpoint.Mask;
			if ( (mask & 1) != 0 )
			{
				yield return NetworkId.Primary;
			}
			if ( (mask & 2) != 0 )
			{
				yield return NetworkId.Secondary;
			}
		}

		public static void ConnectDevice( ClientSubscription[] subscriptions )
		{
			int numSubs = subscriptions.Length;
			if ( numSubs == 0 )
			{
				Console.WriteLine( "No client subscriptions." );
				return;
			}
			Console.WriteLine( "Client subscriptions (count: {0}):", numSubs);
			// GroupBy keeps groups in order of first appearance, so devices B, A, B print both B
			// rows before the A row.
			Console.WriteLine( SubscriptionTable.Tabulate( subscriptions.GroupBy( cs => cs.DeviceName )
			                                                            .SelectMany( grp => grp.OrderBy( cs => cs.Channel ) ), false ) );
		}
	}
}
