/*
 * Finds or creates the Io domain for one channel of a slot, along with its ordered Component
 * sub-domains. The constructor first builds the channel's nested address and display name, then
 * looks that address up in the slot. An existing Io is reused and renamed, and its components are
 * rebuilt if their count does not match. Otherwise a fresh Io is created together with components
 * numbered from one. Callers read the results through the Io and Components properties.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    public class DeviceIODomainsBuilder : IProvidesChannelDomains
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DeviceIODomainsBuilder", SourceLevels.Information);

        private readonly Io m_io;

        private readonly Component[] m_components;

        /// <summary>
        /// The name is prefix + channel number + suffix, with the number in invariant culture, so
        /// prefix "In", channel 3 and no suffix give "In3".
        /// </summary>
        public DeviceIODomainsBuilder(Slot slot, int channelNumber, int componentCount, RoutingAssignerArgs.IoStyle ioStyle, Signals signals, uint summingCount = 1, string namePrefix = null, string nameSuffix = null)
        {
            Address address = slot.Address;
            // The channel number is cast to ushort here and again when a new Io is built, so
            // values above 65535 wrap around.
            Address channelAddress = address.CreateNested((ushort)channelNumber, ioStyle);
            StringBuilder stringBuilder = new StringBuilder();
            if (namePrefix != null)
            {
                stringBuilder.Append(namePrefix);
            }
            stringBuilder.Append(channelNumber.ToString(CultureInfo.InvariantCulture));
            if (nameSuffix != null)
            {
                stringBuilder.Append(nameSuffix);
            }
            string name = stringBuilder.ToString();
            // Anything found at this address that is not an Io falls through to the else branch
            // and a new Io is created.
            Domain domain = slot.Get(channelAddress);
            Io io = domain as Io;
            if (io != null)
            {
                m_io = io;
                m_io.Name = name;
                // Sorting by component number keeps the array order independent of how the
                // sub-domains were stored; Cast throws if any sub-domain is not a Component.
                m_components = (from component in m_io.SubDomains.Cast<Component>()
                                orderby component.Address.Component
                                select component).ToArray();
                // A count mismatch discards the loaded components in favour of a new numbered set
                // built on the same Io.
                if (m_components.Length != componentCount)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "Invalid component count has been loaded for IO " + m_io.ToDecoratedString() + ". Building new component/s.");
                    m_components = BuildComponents(componentCount, summingCount);
                    Io existingIo = m_io;
                    DomainsManager domains = NetManager.Instance.Domains;
                    // New components are registered only when the Io itself is already known to
                    // the global domains manager, and any address already registered is skipped to
                    // avoid duplicates.
                    if (domains.GetDomain(existingIo.Address) != null)
                    {
                        Component[] components = m_components;
                        foreach (Component component in components)
                        {
                            if (domains.GetDomain(component.Address) == null)
                            {
                                domains.Register(component);
                            }
                        }
                    }
                }
            }
            else
            {
                m_io = new Io(slot, (ushort)channelNumber, ioStyle, name, signals, summingCount);
                m_components = BuildComponents(componentCount, summingCount);
            }
        }

        public Io Io => m_io;

        public Component[] Components => m_components;

        private Component[] BuildComponents(int componentCount, uint summingCount)
        {
            // Component numbers run 1..componentCount, so a count of 3 yields components "1", "2",
            // "3" carrying the Io's signals; a count of zero gives an empty array.
            return Enumerable.Range(1, componentCount)
                .Select(componentNumber => new Component(m_io, (ushort)componentNumber, componentNumber.ToString(CultureInfo.InvariantCulture), m_io.CarriedSignals, summingCount))
                .ToArray();
        }
    }
}
