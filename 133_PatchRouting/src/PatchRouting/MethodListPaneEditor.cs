/*
 * Translates between a console channel's network address and a channel descriptor holding an ID, a
 * component name and a device name. ExtractDrive checks that the address's subhost is compatible
 * and decides whether it is a VIO input. It then turns the address slot into a display number
 * through the path number map and builds the ID, which has a "*" prefix for VIO. DeployDeployment
 * reverses this: it parses the ID, chooses the VIO or path subhost, maps the display number back
 * to a slot and walks from the slot to its IO domain and then to the requested leg. Both
 * directions log failures and return null; only some of those failures set errorMessage.
 */
namespace PatchRouting
{
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    using PRIRORA.ConsoleIO;

    using PRIRORA.IONet;
    using PRIRORA.IONet.Domains;

    using PRIRORA.NetworkTypes;

    using PRIRORA.PatchRouting;

    using PRIRORA.Severity;

    using PRIRORA.RalneRen.Platform;

    /// <summary>
    /// Translates console channel identifiers to and from network addresses.
    /// </summary>
    internal class MethodListPaneEditor : ServerFactoryPaneEditor
    {
        /// <summary>
        /// Marks a VIO input in a channel ID, so "*12" is VIO channel 12 and "12" is audio channel
        /// 12.
        /// </summary>
        private const string VioChannelPrefix = "*";

        /// <summary>
        /// The first group is the optional prefix and the second is the digits. The pattern is not
        /// anchored, so text around the digits is ignored.
        /// </summary>
        private const string ChannelIdPattern = "(\\*?)(\\d+)";

        /// <summary>
        /// Logging support
        /// </summary>
        private static readonly SeverityTraceSource Log = new SeverityTraceSource("ConsoleChannelDestinationTranslator");

        /// <summary>
        /// Gets the network domains manager.
        /// </summary>
        private static DomainsManager Domains => NetManager.Instance.Domains;

        /// <summary>
        /// Returns an empty string when there is no number, never a lone prefix. For example, 12 as
        /// a VIO input gives "*12".
        /// </summary>
        private string FormatChannelId(
            int? channelNumber,
            bool isVioInput)
        {
            var builder = new StringBuilder();

            if (channelNumber != null)
            {
                builder.Append(channelNumber);

                if (isVioInput)
                {
                    builder = builder.Insert(
                        0,
                        VioChannelPrefix);
                }
            }

            return builder.ToString();
        }

        private bool TryParseChannelId(
            string channelId,
            out int channelNumber,
            out bool isVioInput)
        {
            channelNumber = 0;
            isVioInput = false;

            // The first match anywhere in the ID is used: "ch*5" parses as VIO channel 5, and
            // "12*" as audio channel 12.
            var match = System.Text.RegularExpressions.Regex.Match(
                channelId,
                ChannelIdPattern);

            if (!match.Success
                || match.Groups.Count != 3)
            {
                Log.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Channel Number invalid length.");
                return false;
            }

            // The prefix group can match an empty string and still succeed, so the value is also
            // compared with the prefix.
            isVioInput = match.Groups[1].Success
                       && match.Groups[1].Value.Equals(VioChannelPrefix);

            // The digits always match, but TryParse still fails if the number is above
            // int.MaxValue, for example a run of eleven digits.
            if (!int.TryParse(
                match.Groups[2].Value,
                out channelNumber))
            {
                Log.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Cannot parse channel number from \"{0}\" (ID: \"{1}\")",
                    match.Groups[2].Value,
                    channelId);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets I/O instance name.
        /// </summary>
        /// <param name="ioDomain">
        /// The I/O domain of the channel.
        /// </param>
        /// <param name="componentDomain">
        /// The component domain of the channel.
        /// </param>
        /// <param name="channelNumber">
        /// The display number of the channel.
        /// </param>
        /// <param name="regularity">
        /// The assigner regularity of the channel.
        /// </param>
        /// <returns>
        /// I/O instance name as string.
        /// </returns>
        private string ResolveDeviceName(
            Io ioDomain,
            Component componentDomain,
            int channelNumber,
            AssignerRegularity regularity)
        {
            // If the registry gives no display name, the result is an empty string and the
            // component name is not added either.
            var channelName = PatchChannelNameRegistry.Instance.GetDisplayNameForChannel(
                channelNumber,
                regularity);

            var builder = new StringBuilder();

            if (channelName != null)
            {
                builder.Append(channelName);

                // The component name is added only when the IO domain has more than one subdomain;
                // a null SubDomains makes the comparison false.
                if (ioDomain.SubDomains?.Count() > 1
                    && componentDomain != null)
                {
                    builder.Append(" ");
                    builder.Append(componentDomain.Name);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Gets the console channel for a network address.
        /// </summary>
        /// <param name="address">
        /// Network address of the channel.
        /// </param>
        /// <param name="errorMessage">
        /// Output parameter: error message.
        /// </param>
        /// <returns>
        /// Channel identifier, component and device name.
        /// </returns>
        public ComponentEventArgsPaneEditor ExtractDrive(
            Address address,
            out string errorMessage)
        {
            errorMessage = null;
            // This is null when the domain is not a Component, and ResolveDeviceName then adds no
            // component name.
            var deviceDomain = Domains.GetDomain(address) as Component;

            // The parent of the address is looked up as an Io domain, and the names are built from
            // it.
            var subHostDomain = Domains.GetDomain(address.CreateNester()) as Io;

            var componentSubhostType = (SubHostID)address.SubHost;
            // An incompatible subhost returns null without setting errorMessage.
            if (!PartitionServicePaneEditor.OpenSolution(componentSubhostType))
            {
                Log.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "SubHost {0} is not compatible with channel path (Address: {1})",
                    componentSubhostType,
                    address);
                return null;
            }

            bool isAVioInput;
            SubHostID vioSubHostId;
            // If VioInput has no subhost ID, no address is treated as a VIO input.
            if (SubHostIdAssignerRegularityExtensions.ToSubHostId(
                    AssignerRegularity.VioInput,
                    out vioSubHostId))
            {
                isAVioInput = vioSubHostId.Equals(componentSubhostType);
            }
            else
            {
                isAVioInput = false;
            }

            // The display number comes from the address slot under the regularity chosen above;
            // the same choice is passed to ResolveDeviceName.
            var channelNumber = PathNumberMapViewer.PathNumMapViewer.TheViewer.GetDisplayNumber(
                isAVioInput
                    ? AssignerRegularity.VioInput
                    : AssignerRegularity.AudioInput,
                address.Slot);

            var channelIndentifier = FormatChannelId(
                channelNumber,
                isAVioInput);

            string componentName;
            string deviceName;
            // Without an Io parent the ID is still returned, but with empty component and device
            // names.
            if (subHostDomain != null)
            {
                // On an IO with only one component, the component number is left out of the
                // component name.
                var nonEmpty = subHostDomain.SubDomains?.Count() > 1;
                componentName = nonEmpty
                                    ? address.Component.ToString()
                                    : string.Empty;

                deviceName = ResolveDeviceName(
                    subHostDomain,
                    deviceDomain,
                    channelNumber,
                    isAVioInput
                        ? AssignerRegularity.VioInput
                        : AssignerRegularity.AudioInput);
            }
            else
            {
                componentName = string.Empty;
                deviceName = string.Empty;
            }

            return new ComponentEventArgsPaneEditor(
                channelIndentifier,
                componentName,
                deviceName);
        }

        /// <summary>
        /// Gets the network address for a console channel.
        /// </summary>
        /// <param name="channel">
        /// Channel identifier and leg index.
        /// </param>
        /// <param name="errorMessage">
        /// Output parameter: error message.
        /// </param>
        /// <returns>
        /// <see cref="Address"/> of the channel leg, or null.
        /// </returns>
        public Address? DeployDeployment(
            ComponentEventArgsPaneEditor channel,
            out string errorMessage)
        {
            ChannelDomainFilter filter = new ChannelDomainFilter();
            errorMessage = null;

            if (!TryParseChannelId(
                    channel.Id,
                    out var channelNumber,
                    out var isVioInput))
            {
                Log.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Failed to parse ChannelID \"{0}\"",
                    channel.Id);

                return null;
            }

            // VIO IDs are looked up under currentWindow and all others under currentPath.
            if (!(Domains.GetDomain(
                    isVioInput
                        ? PartitionServicePaneEditor.currentWindow
                        : PartitionServicePaneEditor.currentPath) is SubHost channelsSubHost))
            {
                Log.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Failed to retrieve Channels SubHost");

                return null;
            }

            // This reverses ExtractDrive's GetDisplayNumber and maps the display number back to a
            // slot under the same regularity.
            filter.SlotNumber = PathNumberMapViewer.PathNumMapViewer.TheViewer.GetRegular(
                isVioInput
                    ? AssignerRegularity.VioInput
                    : AssignerRegularity.AudioInput,
                channelNumber);

            if (!(channelsSubHost.SubDomains.FirstOrDefault(filter.IsSlot) is Slot channelDomain))
            {
                Log.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Failed to retrieve Channel {0} Slot",
                    filter.SlotNumber);
                // A missing slot is reported to the caller as an unconfigured channel.
                errorMessage = "channel not configured";

                return null;
            }

            // The IO domain expected under the slot is the nested address with index 1 and Output
            // style.
            filter.IoAddress = channelDomain.Address.CreateNested(
                1,
                RoutingAssignerArgs.IoStyle.Output);

            if (!(channelDomain.SubDomains.FirstOrDefault(filter.IsIo)
                      is Io ioDomain))
            {
                Log.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Failed to retrieve Channel {0} IO Input A",
                    filter.SlotNumber);

                return null;
            }

            // An empty or non-numeric index falls back to leg 1. TryParse writes 0 on failure,
            // which is then replaced.
            if (string.IsNullOrEmpty(channel.Index)
                || !int.TryParse(
                    channel.Index,
                    out filter.LegIndex))
            {
                filter.LegIndex = 1;
            }

            // A leg is matched by its Domain.Index and not by its position in the list.
            var destDomain = ioDomain.SubDomains.FirstOrDefault(filter.IsLeg);

            if (destDomain == null)
            {
                Log.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Failed to retrieve Channel {0} Leg {1}",
                    filter.SlotNumber,
                    filter.LegIndex);

                // An IO domain without the requested leg is reported as a format mismatch, for
                // example leg 2 on an IO that has only leg 1.
                errorMessage = "channel format mismatch";

                return null;
            }

            return destDomain.Address;
        }

        /// <summary>
        /// Holds the values that the IsSlot, IsIo and IsLeg predicates compare against, filled in
        /// step by step by DeployDeployment.
        /// </summary>
        private sealed class ChannelDomainFilter
        {
            public int? SlotNumber;

            public Address IoAddress;

            public int LegIndex;

            internal bool IsSlot(Domain domain) => domain.Address.Slot == this.SlotNumber;
            internal bool IsIo(Domain domain) => domain.Address.Equals(IoAddress);
            internal bool IsLeg(Domain domain) => domain.Index == LegIndex;
        }
    }
}
