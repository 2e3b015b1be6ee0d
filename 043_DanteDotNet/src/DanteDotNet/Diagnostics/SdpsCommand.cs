/*
 * Implements the "Sdps" console command, which lists SDP descriptors known to the Dante browser.
 * Execute picks either the valid or the invalidated set, can narrow it by a case-insensitive
 * substring of the session name, sorts it by name and passes the resulting array to PrintSdps.
 * PrintSdps prints a count and then shows the SDPs in one of two ways. By default it prints one
 * table row per SDP through the shared SdpTabulator. With the verbose switch it prints a block per
 * SDP from PrintSessionData, followed by PrintMediaData for each media entry.
 */
using System;
using System.Linq;
using PRIRORA.DanteDotNet.Browsing;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib;


namespace DanteDotNet.Diagnostics
{
    internal class SdpsCommand : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
    {
        /// <summary>
        /// These names are used both when declaring the arguments in Cmd and when reading their
        /// values in Execute, so the two must stay in step.
        /// </summary>
        private const string NameArgument = "name";
        private const string VerboseArgument = "verbose";
        private const string InvalidatedArgument = "invalidated";


        public SdpsCommand()
        {

        }
        

        /// <summary>
        /// Built once and shared by every instance. All columns read the SDP's session data except
        /// the last, which calls GetSecondaryConnectionAddress on the SDP itself.
        /// </summary>
        private static readonly Tabulator<Sdp> SdpTabulator = new Tabulator<Sdp>(
            new ColumnDefinition<Sdp>("session name",     x => x.Session.Name),
            new ColumnDefinition<Sdp>("source address",   x => x.Session.OriginatorIpAddress),
            new ColumnDefinition<Sdp>("session id",       x => x.Session.Id),
            new ColumnDefinition<Sdp>("clock domain",     x => x.Session.NetworkClockSubdomain),
            new ColumnDefinition<Sdp>("pri destination",  x => x.Session.ConnectionAddress),
            new ColumnDefinition<Sdp>("sec destination",  x => x.GetSecondaryConnectionAddress()));


        public override Cmd Cmd => new Cmd(
            "Sdps",
            "Print information about SDPs discovered on the Dante network",
            Execute,
            new OptionalArgument(NameArgument, "Partial or whole session name to filter by (case insensitive)."),
            new SwitchArgument('v', VerboseArgument, "Display verbose information about SDPs."),
            new SwitchArgument('i', InvalidatedArgument, "Invalidated SDPs, i.e. once valid but since reported missing by the browser."));


        private void Execute(UserArgumentValues args)
        {
            // The invalidated switch replaces the valid set rather than adding to it, so one run
            // lists only one of the two sets.
            var sdps = args.ArgumentIsPresent(InvalidatedArgument)
                ? Sdp.GetAllInvalidSdpDescriptors()
                : Sdp.GetAllValidSdpDescriptors();

            if(args.GetValueForArgument(NameArgument, out var nameFilter))
            {
                // Both the filter and each session name are lowercased before Contains, which
                // makes the match case-insensitive. For example, the filter "Mix" becomes "mix"
                // and matches a session named "StageMIX 2".
                var filter = nameFilter.ToLower();
                Console.WriteLine($"Filtering by session name \"{filter}\".");
                sdps = sdps.Where(x => x.Session.Name.ToLower().Contains(filter));
            }

            var verbose = args.ArgumentIsPresent(VerboseArgument);
            // Sorting happens after filtering. ToArray runs the query once, so PrintSdps can count
            // the result and print it without evaluating the query again.
            PrintSdps(sdps.OrderBy(x => x.Session.Name, NaturalSortComparer.Ascending).ToArray(), verbose);
        }
        

        private static void PrintSdps(Sdp[] sdps, bool verbose)
        {
            var count = sdps.Length;

            // An empty result prints a single message and no table, whether nothing was discovered
            // or the filter matched nothing.
            if (count == 0)
            {
                Console.WriteLine("No SDPs.");
                return;
            }

            Console.WriteLine("Number of SDPs: " + count);

            if (verbose)
            {
                sdps.ForEach(PrintSdpDetails);
            }
            else
            {
                Console.WriteLine(SdpTabulator.Tabulate(sdps, false));
            }
        }
        

        private static void PrintSdpDetails(Sdp sdp)
        {
            Console.WriteLine($"SDP \"{sdp.Session.Name}\"");
            PrintSessionData(sdp.Session);
            // Each media entry of the SDP gets its own block after the session block, and a blank
            // line then separates this SDP from the next.
            sdp.Medias.ForEach(PrintMediaData);
            Console.WriteLine();
        }


        private static void PrintSessionData(Sdp.SessionData session)
        {
            Console.WriteLine("Session Data:");
            Console.WriteLine("    Originator User Name: " + session.OriginatorUserName);
            Console.WriteLine("    Id: " + session.Id);
            Console.WriteLine("    Originator IP Address: " + session.OriginatorIpAddress);
            Console.WriteLine("    Name: " + session.Name);
            Console.WriteLine("    Information: " + session.Information);
            Console.WriteLine("    Connection Address: " + session.ConnectionAddress);
            Console.WriteLine("    Network Clock Reference: " + session.NetworkClockReference);
            Console.WriteLine("    Network Subdomain: " + session.NetworkClockSubdomain);
            Console.WriteLine("    Stream Num Channels: " + session.StreamNumChannels);
            Console.WriteLine("    Stream Encoding: " + session.StreamEncoding);
            Console.WriteLine("    Stream Sample Rate: " + session.StreamSampleRate);
            Console.WriteLine("    Stream Port: " + session.StreamPort);
            Console.WriteLine("    Stream Payload Type: " + session.StreamPayloadType);
        }
        

        private static void PrintMediaData(Sdp.MediaData media)
        {
            Console.WriteLine("Media Data:");
            Console.WriteLine("    Id: " + media.Id);
            Console.WriteLine("    Clock Offset: " + media.ClockOffset);
            Console.WriteLine("    Title: " + media.Title);
            Console.WriteLine("    Connection Address: " + media.ConnectionAddress);
            Console.WriteLine("    Port: " + media.Port);
        }
    }
}
