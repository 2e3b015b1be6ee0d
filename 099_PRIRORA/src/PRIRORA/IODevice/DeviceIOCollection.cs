/*
 * Builds and holds the input and output device I/Os of one sub-host, each group under its own slot
 * domain numbered 1 for inputs and 2 for outputs. One constructor reuses slots already present at
 * those addresses and takes I/Os from a supplied builder. The other constructor always creates new
 * slots and builds contiguous I/Os from counts. Both assign the slots before building, because the
 * family profiles handed to the builder read InputSlot and OutputSlot. NetDomains lists the two
 * slots followed by the distinct domains of the inputs, then of the outputs.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.IODevice
{
    public class DeviceIOCollection
    {
        public enum IoSlotId { Input = 1, Output = 2 }

        private const Arrangement SlotInternalArrangement = Arrangement.Full;
        private readonly SubHost m_subHost;
        private readonly Slot[] m_ioSlots;
        private readonly DeviceIO[] m_inputs;
        private readonly DeviceIO[] m_outputs;
        private Slot m_inputSlot;
        private Slot m_outputSlot;

        public DeviceIOCollection(SubHost subHost, DeviceIOBuilder deviceIOBuilder)
        {
            m_subHost = subHost;
            // The slot properties are assigned inside the array initializer, so they are set
            // before the BuildDeviceIO calls read them through IoFamily and OppositeIoFamily.
            m_ioSlots = new[] { InputSlot = CreateOrGetIoSlot(subHost, IoSlotId.Input), OutputSlot = CreateOrGetIoSlot(subHost, IoSlotId.Output) };
            m_inputs = deviceIOBuilder.BuildDeviceIO(IoFamily);
            m_outputs = deviceIOBuilder.BuildDeviceIO(OppositeIoFamily);
        }

        public DeviceIOCollection(SubHost subHost, ushort inputCount, ushort outputCount, Signals signalType, ushort componentsPerIO = 1, ILabelsComponents labelsComponents = null, ILabelsDeviceIO labelsDeviceIO = null)
        {
            m_subHost = subHost;
            m_ioSlots = new[] { InputSlot = CreateIoSlot(subHost, IoSlotId.Input), OutputSlot = CreateIoSlot(subHost, IoSlotId.Output) };
            // Each direction gets its own builder, disposed once building is done; both builders
            // share the same signal type, components per I/O and label sources.
            using (var deviceIOBuilder = new ContiguousDeviceIOBuilder(inputCount, signalType, componentsPerIO, labelsComponents, labelsDeviceIO))
                m_inputs = deviceIOBuilder.BuildDeviceIO(IoFamily);
            using (var deviceIOBuilder = new ContiguousDeviceIOBuilder(outputCount, signalType, componentsPerIO, labelsComponents, labelsDeviceIO))
                m_outputs = deviceIOBuilder.BuildDeviceIO(OppositeIoFamily);
        }

        private static Slot CreateIoSlot(SubHost subHost, IoSlotId ioSlotId)
        {
            // The slot number is the enum value and the slot name is the enum name, for example 1
            // and "Input".
            return new Slot(subHost, (ushort)ioSlotId, ioSlotId.ToString(), SlotInternalArrangement);
        }
        private static Slot CreateOrGetIoSlot(SubHost subHost, IoSlotId ioSlotId)
        {
            //find existing slot
            var lookupAddress = subHost.Address.CreateNested((ushort)ioSlotId, IoStyle.System);
            if (subHost.Get(lookupAddress) is Slot slot)
            {
                //adjust arrangement if needed
                slot.ArrangementOfSubDomains = SlotInternalArrangement;
                return slot;
            }

            //if not found create new
            return CreateIoSlot(subHost, ioSlotId);
        }

        public static ushort? CountIo(SubHost subHost, IoSlotId ioSlotId)
        {
            // Matching is by slot name, not number. Cast throws InvalidCastException if any
            // subdomain is not a Slot. A missing slot gives null, and an existing one gives the
            // count of its subdomains.
            var ioSlot = subHost.SubDomains.Cast<Slot>().FirstOrDefault(slot => slot.Name == ioSlotId.ToString());
            return ioSlot == null ? (ushort?)null : (ushort)ioSlot.SubDomains.Count();
        }

        /// <summary>
        /// A new profile is created on every access.
        /// </summary>
        private IoFamilyProfile IoFamily => new IoFamilyProfile(InputSlot, IoStyle.Output); // For devices Input style is Output, because the device output is connected to this input network
        private IoFamilyProfile OppositeIoFamily => new IoFamilyProfile(OutputSlot, IoStyle.Input); // For devices Output style is Input, because the device input is connected to this output network

        public string Name => SubHost.Name;

        public IEnumerable<DeviceIO> Inputs => m_inputs;
        public IEnumerable<DeviceIO> Outputs => m_outputs;
        public SubHost SubHost => m_subHost;
        public Slot InputSlot { get => m_inputSlot; private set => m_inputSlot = value; }
        public Slot OutputSlot { get => m_outputSlot; private set => m_outputSlot = value; }

        public IEnumerable<Domain> NetDomains
        {
            get
            {
                foreach (var ioSlot in m_ioSlots)
                    yield return ioSlot;

                // Distinct applies separately within the inputs and within the outputs.
                foreach (var netDomain in Inputs.SelectMany(i => i.NetDomains).Distinct())
                    yield return netDomain;

                foreach (var netDomain in Outputs.SelectMany(o => o.NetDomains).Distinct())
                    yield return netDomain;
            }
        }

        public DeviceIO GetInput(ushort zeroBasedIndex)
        {
            // For example, with 4 inputs, index 3 returns the last one and index 4 returns null.
            return m_inputs.Length <= zeroBasedIndex ? null : m_inputs[zeroBasedIndex];
        }

        public DeviceIO GetOutput(ushort zeroBasedIndex)
        {
            return m_outputs.Length <= zeroBasedIndex ? null : m_outputs[zeroBasedIndex];
        }

        public override string ToString()
        {
            // For example: "Stage" [inputs: 8][outputs: 2].
            return string.Format("\"{0}\" [inputs: {1}][outputs: {2}]", Name, m_inputs.Length, m_outputs.Length);
        }
    }
}
