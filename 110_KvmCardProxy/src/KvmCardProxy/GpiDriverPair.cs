/*
 * Links one input driver and one output driver to the GPIO I/O of a card at a given address.
 * PublishQueue builds a DeviceIOCollection from the sub-host and a KvmCardGpioIOBuilder for that
 * address. It registers the input driver as a source and the output driver as a destination in the
 * GpiIoRegistry, then registers the collection's net domains with the NetManager.
 */
using System;
using System.Linq;
using PRIRORA.GpiIO;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;

namespace KvmCardProxy
{
    internal class GpiDriverPair
    {
        private readonly InputDriverBase inputsDriver;
        private readonly OutputDriverBase outputsDriver;

        public GpiDriverPair(InputDriverBase inputsDriver, OutputDriverBase outputsDriver)
        {
            this.inputsDriver = inputsDriver;
            this.outputsDriver = outputsDriver;
        }

        public OutputDriverBase ResolveTreeNode => outputsDriver;

        public void PublishQueue(IEnvironment environment, SubHost subHost, ushort address)
        {
            var deviceIO = new DeviceIOCollection(subHost, new KvmCardGpioIOBuilder(environment, address));
            var gpiIoRegistry = environment.Services.Get<GpiIoRegistry>();
            // First() throws if the builder yields no inputs or outputs, and only the first input
            // and first output are linked to the drivers.
            gpiIoRegistry.Sources.Register(this.inputsDriver, deviceIO.Inputs.First().NetIO);
            gpiIoRegistry.Dests.Register(this.outputsDriver, deviceIO.Outputs.First().NetIO);
            environment.Services.Get<NetManager>().Domains.Register(deviceIO.NetDomains.ToArray());
        }

        public void FormatPciture(string prefix)
        {
            Console.WriteLine("{0}{1}", prefix, this.inputsDriver);
            Console.WriteLine("{0}{1}", prefix, outputsDriver);
        }
    }
}
