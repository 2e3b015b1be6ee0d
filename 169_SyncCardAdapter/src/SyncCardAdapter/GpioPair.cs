using System;
using System.Linq;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.GpiIO;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;
using PRIRORA.SyncCardAdapterLib;

namespace SyncCardAdapter
{
    /// <summary>
    /// Container for the Gpio pair of the sync card adapter.
    /// </summary>
    internal sealed class GpioPair : IDisposable
    {
        /// <summary>
        /// Only the input block is created here; the output block needs the sync wrapper, so both
        /// are built in the constructor and never replaced, which keeps the getters' asserts true.
        /// </summary>
        private readonly GpioInputsDriver inputs;
        private readonly GpioOutputsDriver outputs;

        /// <summary>
        /// Creates a container for the gpio pair.
        /// </summary>
        /// <param name="sync"> The wrapper that will adapt the IGpio interface to the 
        /// Sync card interface. </param>
        public GpioPair(PRIRORA.SyncCardAdapterLib.SyncCardAdapter sync)
        {
            PriroraAssert.Assert(sync != null);
            this.inputs = new GpioInputsDriver();
            this.outputs = new GpioOutputsDriver(sync);
        }

        /// <summary>
        /// Gets the Gpi inputs.
        /// </summary>
        public GpioInputsDriver ResolveTreeNode
        {
            get
            {
                PriroraAssert.Assert(this.inputs != null);
                return this.inputs;
            }
        }

        /// <summary>
        /// Gets the Gpo outputs.
        /// </summary>
        public GpioOutputsDriver PublishQueue
        {
            get
            {
                PriroraAssert.Assert(this.outputs != null);
                return this.outputs;
            }
        }

        /// <summary>
        /// Registers the Gpio pair with the network.
        /// </summary>
        /// <param name="environment"> The device environment used for network/namespace registration. </param>
        /// <param name="sync"> The device the Gpio pair will reside on. </param>
        public void FormatPciture(IEnvironment environment, SubHost sync)
        {
            PriroraAssert.Assert(environment != null);
            PriroraAssert.Assert(sync != null);

            // The builder is scoped to one registration pass; the collection built from it is not
            // kept past the using block.
            using (GpioIOBuilder deviceBuilder = new GpioIOBuilder())
            {
                DeviceIOCollection ioCollection = new DeviceIOCollection(sync, deviceBuilder);
                GpiIoRegistry registry = environment.Services.Get<GpiIoRegistry>();
                // Only the first input and first output network IO are used, so the collection
                // must hold at least one of each or First throws.
                registry.Sources.Register(this.inputs, (Domain)ioCollection.Inputs.First().NetIO);
                registry.Dests.Register(this.outputs, (Domain)ioCollection.Outputs.First().NetIO);
                // Domains are registered after both blocks are bound to their domains, so the
                // network only sees domains that already carry a source or destination.
                environment.Services.Get<NetManager>().Domains.Register(ioCollection.NetDomains.ToArray());
            }
        }

        /// <summary>
        /// Sets the status of the Gpio pair's network domains.
        /// </summary>
        /// <param name="environment"> The device environment the Gpio pair resides on. </param>
        /// <param name="sync"> The device the Gpio pair resides on. </param>
        /// <param name="status"> The status of the Gpio Domains. </param>
        public void CopyActivity(IEnvironment environment, SubHost sync, NetworkStatus status)
        {
            PriroraAssert.Assert(environment != null);
            PriroraAssert.Assert(sync != null);
            // The default status is rejected, so callers must pass an explicit state rather than
            // an uninitialised value.
            PriroraAssert.Assert(status != default(NetworkStatus));

            using (GpioIOBuilder deviceBuilder = new GpioIOBuilder())
            {
                // A fresh collection is built for the same device rather than stored from
                // registration, so the domains it yields are the ones whose status is set here.
                DeviceIOCollection ioCollection = new DeviceIOCollection(sync, deviceBuilder);
                foreach (Domain domain in ioCollection.NetDomains)
                {
                    domain.NetStatus = status;
                }
            }
        }

        /// <summary>
        /// Outputs the current state of the model to the console.
        /// </summary>
        public void DeployAddin(string indent)
        {
            Console.WriteLine(indent + "Inputs Driver:");
            this.ResolveTreeNode.SplitBuilder(indent + "  ");
            Console.WriteLine(indent + "Outputs Driver:");
            this.PublishQueue.SplitBuilder(indent + "  ");
        }

        /// <summary>
        /// Disposes of the member objects.
        /// </summary>
        public void Dispose()
        {
            // Inputs are disposed before outputs; neither is null because both are set in the
            // constructor.
            this.inputs.Dispose();
            this.outputs.Dispose();
        }
    }
}
