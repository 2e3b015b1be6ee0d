/*
 * Base class for the ConMon console commands: each subclass supplies its Cmd definition, and the
 * static helpers turn parsed user arguments into channel types, directions, device names and
 * payload bytes. It owns the shared trace source for results and usage errors, plus argument
 * definitions that subclasses reuse so their names match the lookups here. Invalid enum input
 * prints the valid values by calling the PCHannels and PDIRections handlers directly.
 */
using System.Diagnostics;
using System.Linq;
using DanteDotNet.Diagnostics;
using DanteFacade.Browsing;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.Severity;

namespace PRIRORA.DanteDotNet.Diagnostics.ConMon
{
    public abstract class Command
    {
        public static readonly TraceSource Trace = new SeverityTraceSource("DanteDotNet.Diagnostics.ConMon");

        public static readonly VendorId PriroraVendorId = new VendorId(new byte[] {0x53, 0x53, 0x4c});
        private const string ChannelTypeArgument = "channel";
        private const string ChannelTypeArgumentDescription = "ConMon channel type (see PCHannels)";
        /// <summary>
        /// Mandatory and optional variants share the name "channel", so ExtractChannelType reads
        /// the value whichever one a command declares.
        /// </summary>
        protected static readonly MandatoryArgument MandatoryChannelTypeArg = new MandatoryArgument(ChannelTypeArgument, ChannelTypeArgumentDescription);
        protected static readonly OptionalArgument OptionalChannelTypeArg = new OptionalArgument(ChannelTypeArgument, ChannelTypeArgumentDescription);
        private const string ChannelDirectionArgument = "direction";
        private const string ChannelDirectionArgumentDescription = "ConMon channel direction (see PDIRections)";
        protected static readonly MandatoryArgument MandatoryChannelDirectionArg = new MandatoryArgument(ChannelDirectionArgument, ChannelDirectionArgumentDescription);
        private const string DataArgument = "data";
        private const string DataArgumentDescription = "Data to be sent";
        protected static readonly OptionalArgument OptionalDataArgument = new OptionalArgument(DataArgument, DataArgumentDescription);

        /// <summary>
        /// Reports an outcome on Trace: true logs "&lt;preamble&gt; accepted" at Information, false
        /// logs "&lt;preamble&gt; rejected" at Error.
        /// </summary>
        public static void StandardPrintResult(string preamble, bool result)
        {
            if (result)
                Trace.TraceEvent(TraceEventType.Information, 0, preamble + " accepted");
            else
                Trace.TraceEvent(TraceEventType.Error, 0, preamble + " rejected");
        }

        public abstract CmdBase Cmd { get; }

        /// <summary>
        /// Any exception from the enum parse counts as bad input: a message and the valid type
        /// names are printed, channelType gets a placeholder because out parameters must be
        /// assigned, and false is returned.
        /// </summary>
        public static bool ExtractChannelType(UserArgumentValues args, out ChannelType channelType)
        {
            try
            {
                return args.GetEnumValueForArgument(ChannelTypeArgument, out channelType);
            }
            catch
            {
                System.Console.WriteLine("Invalid channel type.");
                ChannelTypesCommand.OpenAction();
                channelType = (ChannelType)ushort.MaxValue;
                return false;
            }
        }

        public static bool ExtractChannelDirection(UserArgumentValues args, out ChannelDirection channelDirection)
        {
            try
            {
                return args.GetEnumValueForArgument(ChannelDirectionArgument, out channelDirection);
            }
            catch
            {
                System.Console.WriteLine("Invalid channel direction.");
                ChannelDirectionsCommand.InsertPage();
                channelDirection = (ChannelDirection)1;
                return false;
            }
        }

        /// <summary>
        /// Reads the "device name" argument and resolves it with GetDevice; returns null after a
        /// Warning when the argument is missing or after an Error when no device matches, otherwise
        /// the resolved device's Name.
        /// </summary>
        public static string ExtractMandatoryDeviceName(UserArgumentValues args)
        {
            string deviceName;
            if (!args.GetValueForArgument("device name", out deviceName))
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "Usage error");
                return null;
            }

            Device device = deviceName.GetDevice();
            if (device is null)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Unknown device.");
                return null;
            }

            return device.Name;
        }

        /// <summary>
        /// Returns an empty array, not null, when "data" is absent; otherwise each char is cast to
        /// a byte, keeping only its low 8 bits, so "AB" gives {0x41, 0x42}.
        /// </summary>
        public static byte[] ExtractOptionalData(UserArgumentValues args)
        {
            string dataString;
            if (!args.GetValueForArgument("data", out dataString))
                return new byte[] { };
            return dataString.Select(c => (byte)c).ToArray();
        }
    }
}
