/*
 * Marks Dante audio I/O on a host as active tie lines, or removes that mark, and then derives
 * connection flags from the marks. The constructor finds the audio sub-host and takes a fixed copy
 * of its slots. ApplyDeviceConfiguration labels the channels the device's configurations select as
 * virtual tie lines, then unlabels the channels they select for dual-domain routing, then
 * recomputes the connected flags. Each I/O's marks are set on the I/O and on every range beneath
 * it. NullDualDomainChannelsConfiguration is a shared configuration whose channel count and offset
 * are both 0.
 */
using System;
using System.Linq;
using PRIRORA.DualDomainRouting;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.UtilsLib;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace DualDomainRouting
{
    internal sealed class DanteSubHostTieLinesLabeler : DisposableObject
    {
        /// <summary>
        /// Computed once; the sub-host lookup compares each sub-domain name against this string
        /// exactly.
        /// </summary>
        private static readonly string DanteAudioSubHostName = SubHostId.Audio.ToString();

        private readonly SubHost danteAudioSubHost;
        /// <summary>
        /// Snapshot taken at construction, so slots added to the sub-host later are never visited.
        /// </summary>
        private readonly Slot[] slots;

        public DanteSubHostTieLinesLabeler(Host danteDeviceHostDomain)
        {
            PriroraAssert.Assert(danteDeviceHostDomain != null);
            // Fails construction outright when the host has no sub-host named after
            // SubHostId.Audio, so every later method can rely on the sub-host and its slots
            // existing.
            danteAudioSubHost = FindDanteAudioSubHost(danteDeviceHostDomain) ?? throw new ArgumentException("Provided host has no Dante audio sub-host",
                              nameof(danteDeviceHostDomain));
            // Cast throws InvalidCastException if any sub-domain of the audio sub-host is not a
            // Slot.
            slots = danteAudioSubHost.SubDomains.Cast<Slot>().ToArray();
        }

        private static SubHost FindDanteAudioSubHost(Host host)
        {
            PriroraAssert.Assert(host != null);

            // Takes the first sub-domain with a matching name; if that one is not a SubHost, 'as'
            // yields null and the constructor throws.
            return host.SubDomains.FirstOrDefault(domain => string.Equals(domain.Name, DanteAudioSubHostName)) as SubHost;
        }

        /// <summary>
        /// Unlabelling runs after labelling, so an I/O picked by both selections ends up
        /// unlabelled; connected states are recomputed last so they reflect both passes.
        /// </summary>
        public void ApplyDeviceConfiguration(ISpecifiesDualDomainDevice device)
        {
            PriroraAssert.Assert(device != null);

            LabelVirtualTieLines(device);
            UnlabelDualDomainRoutingChannels(device);
            UpdateConnectedStates();
        }

        /// <summary>
        /// Passes the null configuration for both directions; unlike ApplyDeviceConfiguration it
        /// neither unlabels nor updates connected states.
        /// </summary>
        public void LabelAllAsVirtualTieLines()
        {
            LabelVirtualTieLines(NullDualDomainChannelsConfiguration.Instance, IoStyle.Input);
            LabelVirtualTieLines(NullDualDomainChannelsConfiguration.Instance, IoStyle.Output);
        }

        private void LabelVirtualTieLines(ISpecifiesDualDomainDevice device)
        {
            PriroraAssert.Assert(device != null);

            // The input configuration is matched against Output-style I/Os and the output
            // configuration against Input-style ones.
            LabelVirtualTieLines(device.DualDomainChannelsInputConfiguration, IoStyle.Output);
            LabelVirtualTieLines(device.DualDomainChannelsOutputConfiguration, IoStyle.Input);
        }

        private void UnlabelDualDomainRoutingChannels(ISpecifiesDualDomainDevice device)
        {
            PriroraAssert.Assert(device != null);

            UnlabelDualDomainRoutingChannels(device.DualDomainChannelsInputConfiguration, IoStyle.Output);
            UnlabelDualDomainRoutingChannels(device.DualDomainChannelsOutputConfiguration, IoStyle.Input);
        }

        private void LabelVirtualTieLines(ISpecifiesDualDomainChannelsConfiguration configuration, IoStyle ioStyle)
        {
            // Selection runs separately for each slot, on that slot's I/Os of the given style
            // sorted by Index, so the extension sees them in index order within one slot, not
            // across slots.
            foreach (var io in slots
                               .SelectMany(
                                   slot
                                       => slot.SubDomains.Cast<Io>()
                                              .Where(io => io.IOStyle == ioStyle)
                                              .OrderBy(io => io.Index)
                                              .SelectVirtualTieLinesChannels(configuration)))
            {
                io.LabelActiveTieLines();
                foreach (var range in io.SubDomains)
                {
                    range.LabelActiveTieLines();
                }
            }
        }

        private void UnlabelDualDomainRoutingChannels(ISpecifiesDualDomainChannelsConfiguration configuration, IoStyle ioStyle)
        {
            // Only the unlabel path asserts the configuration.
            PriroraAssert.Assert(configuration != null);

            foreach (var io in slots
                               .SelectMany(
                                   slot
                                       => slot.SubDomains.Cast<Io>()
                                              .Where(io => io.IOStyle == ioStyle)
                                              .OrderBy(io => io.Index)
                                              .SelectDualDomainRoutingChannels(configuration)))
            {
                io.UnLabelActiveTieLines();
                foreach (var range in io.SubDomains)
                {
                    range.UnLabelActiveTieLines();
                }
            }
        }

        private void UpdateConnectedStates()
        {
            foreach (var slot in slots)
            {
                // A slot counts as connected when any of its direct sub-domains carries the mark;
                // ranges are not checked here.
                slot.IsConnected = slot.SubDomains.Any(i => i.IsLabelledAsActiveTieLine());
            }

            // The sub-host is connected if at least one slot is; with no slots it is false.
            danteAudioSubHost.IsConnected = slots.Any(slot => slot.IsConnected);
        }
    }

    internal class NullDualDomainChannelsConfiguration : ISpecifiesDualDomainChannelsConfiguration
    {
        /// <summary>
        /// Lazy&lt;T&gt; built with its default constructor creates the instance through the
        /// parameterless constructor on first access, thread-safely.
        /// </summary>
        private static readonly Lazy<NullDualDomainChannelsConfiguration> instance = new Lazy<NullDualDomainChannelsConfiguration>();

        public static NullDualDomainChannelsConfiguration Instance => instance.Value;

        /// <summary>
        /// Neither field is ever assigned, so ChannelCount and StartingChannelOffset both return 0.
        /// </summary>
        private readonly ushort channelCount;
        private readonly ushort startingChannelOffset;

        public ushort ChannelCount => channelCount;
        public ushort StartingChannelOffset => startingChannelOffset;
    }
}
