/*
 * Lists SDP descriptors seen by the browser as a console command, either as a table or as a
 * detailed dump. ListSdps chooses valid or invalid descriptors, optionally filters them by session
 * name and sorts them by that name. PrintSdps then reports the count. In verbose mode each SDP is
 * printed field by field through PrintSdpDetails, PrintSessionData and PrintMediaData; otherwise
 * the shared sdpTable renders one row per SDP. Selectors provides the sort key and the column
 * values, and SessionNameFilter holds the lowercased search text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Browsing;
using PRIRORA.UtilsLib;
using static DanteFacade.Browsing.Sdp;
using Sdp = DanteFacade.Browsing.Sdp;

namespace DanteDotNet.Diagnostics
{
	internal class BrowseForSdps : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
    {
		#region Private & constants
		private const string NameArg = "name";
		private const string VerboseArg = "verbose";
		private const string InvalidatedArg = "invalidated";
        #endregion

        #region Constructor
        public BrowseForSdps()
		{
		}
		#endregion

		/// <summary>
		/// Built once for the type. Each column pairs a header with a Selectors getter, so adding a
		/// column means adding a getter there too. The "clock domain" column shows
		/// NetworkClockSubdomain, and "pri destination" shows the session's ConnectionAddress.
		/// </summary>
		private static readonly Tabulator<Sdp> sdpTable = new Tabulator<Sdp>(new ColumnDefinition<Sdp>("session name", Selectors.Instance.GetSessionName), new ColumnDefinition<Sdp>("source address", Selectors.Instance.GetSourceAddress), new ColumnDefinition<Sdp>("session id", Selectors.Instance.GetSessionId), new ColumnDefinition<Sdp>("clock domain", Selectors.Instance.GetClockDomain), new ColumnDefinition<Sdp>("pri destination", Selectors.Instance.GetPrimaryDestination), new ColumnDefinition<Sdp>("sec destination", Selectors.Instance.GetSecondaryDestination));

        /// <summary>
        /// Three arguments: a positional session-name filter and the -v and -i switches.
        /// </summary>
        public override Cmd Cmd => new Cmd("Sdps", "Print information about SDPs discovered on the Dante network", ListSdps,
        new OptionalArgument(NameArg, "Partial or whole session name to filter by (case insensitive).", Array.Empty<object>()),
        new SwitchArgument('v', VerboseArg, "Display verbose information about SDPs.", Array.Empty<object>()),
        new SwitchArgument('i', InvalidatedArg, "Invalidated SDPs, i.e. once valid but since reported missing by the browser.", Array.Empty<object>()));

        #region Private methods

        private void ListSdps(UserArgumentValues args)
        {
            IEnumerable<Sdp> source;
            if (args.ArgumentIsPresent(InvalidatedArg))
            {
                // With -i, the invalid set replaces the valid one; the two are never merged.
                source = Sdp.GetAllInvalidSdpDescriptors();
            }
            else
            {
                source = Sdp.GetAllValidSdpDescriptors();
            }

            
            // Where applies the filter lazily, and it runs only when ToArray enumerates. For
            // example, "mon" matches a session named "Monitor 1" because both texts are
            // lowercased.
            if (args.GetValueForArgument(NameArg, out string text))
            {
                SessionNameFilter sessionNameFilter = new SessionNameFilter();
                sessionNameFilter.text = text.ToLower();
                Console.WriteLine("Filtering by session name \"{0}\".", sessionNameFilter.text);
                source = source.Where(sessionNameFilter.Matches);
            }
            bool verbose = args.ArgumentIsPresent(VerboseArg);
            // Sorting by session name with NaturalSortComparer.Ascending and taking an array here
            // gives PrintSdps a fixed count to report.
            PrintSdps(source.OrderBy(Selectors.Instance.GetSortKey, NaturalSortComparer.Ascending).ToArray<Sdp>(), verbose);
        }

        private static void PrintSdps(Sdp[] sdps, bool verbose)
        {
            int num = sdps.Length;
            // An empty result prints a single line and skips both the count and the table.
            if (num == 0)
            {
                Console.WriteLine("No SDPs.");
                return;
            }
            Console.WriteLine("Number of SDPs: " + num.ToString());
            // Verbose output replaces the table rather than adding to it.
            if (verbose)
            {
                sdps.ForEach(PrintSdpDetails);
                return;
            }
            Console.WriteLine(BrowseForSdps.sdpTable.Tabulate(sdps, false));
        }

        private static void PrintSdpDetails(Sdp sdp)
        {
            Console.WriteLine("SDP \"{0}\"", sdp.Session.Name);
            PrintSessionData(sdp.Session);
            // Every media entry of the SDP is printed after its session block, and the blank line
            // separates consecutive SDPs.
            sdp.Medias.ForEach(new Action<MediaData>(PrintMediaData));
            Console.WriteLine();
        }

        private static void PrintSessionData(SessionData session)
        {
            Console.WriteLine("Session Data:");
            Console.WriteLine("    Originator User Name: {0}", session.OriginatorUserName);
            Console.WriteLine("    Id: {0}", session.Id);
            Console.WriteLine("    Originator IP Address: {0}", session.OriginatorIpAddress);
            Console.WriteLine("    Name: {0}", session.Name);
            Console.WriteLine("    Information: {0}", session.Information);
            Console.WriteLine("    Connection Address: {0}", session.ConnectionAddress);
            Console.WriteLine("    Network Clock Reference: {0}", session.NetworkClockReference);
            Console.WriteLine("    Network Subdomain: {0}", session.NetworkClockSubdomain);
            Console.WriteLine("    Stream Num Channels: {0}", session.StreamNumChannels);
            Console.WriteLine("    Stream Encoding: {0}", session.StreamEncoding);
            Console.WriteLine("    Stream Sample Rate: {0}", session.StreamSampleRate);
            Console.WriteLine("    Stream Port: {0}", session.StreamPort);
            Console.WriteLine("    Stream Payload Type: {0}", session.StreamPayloadType);
        }

        private static void PrintMediaData(MediaData media)
        {
            Console.WriteLine("Media Data:");
            Console.WriteLine("    Id: {0}", media.Id);
            Console.WriteLine("    Clock Offset: {0}", media.ClockOffset);
            Console.WriteLine("    Title: {0}", media.Title);
            Console.WriteLine("    Connection Address: {0}", media.ConnectionAddress);
            Console.WriteLine("    Port: {0}", media.Port);
        }
		#endregion

		private sealed class SessionNameFilter
		{
			public string text;

			internal bool Matches(Sdp sdp)
			{
				return sdp.Session.Name.ToLower().Contains(text);
			}
		}

		[Serializable]
		private sealed class Selectors
		{
			public static readonly Selectors Instance = new Selectors();

			/// <summary>
			/// Returns string rather than object because OrderBy needs a typed key for the string
			/// comparer. The column getters below return object for ColumnDefinition.
			/// </summary>
			internal string GetSortKey(Sdp sdp)
			{
				return sdp.Session.Name;
			}

			internal object GetSessionName(Sdp sdp)
			{
				return sdp.Session.Name;
			}

			internal object GetSourceAddress(Sdp sdp)
			{
				return sdp.Session.OriginatorIpAddress;
			}

			internal object GetSessionId(Sdp sdp)
			{
				return sdp.Session.Id;
			}

			internal object GetClockDomain(Sdp sdp)
			{
				return sdp.Session.NetworkClockSubdomain;
			}

			internal object GetPrimaryDestination(Sdp sdp)
			{
				return sdp.Session.ConnectionAddress;
			}

			internal object GetSecondaryDestination(Sdp sdp)
			{
				return sdp.GetSecondaryConnectionAddress();
			}
		}
	}
}
