using System;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine.Natv;
using PRIRORA.GpiIO;

namespace KvmCardProxy
{
	class SelectionLayoutPaneEditor
	{
		private readonly InputDriverBase inputs;

		private readonly OutputDriverBase outputs;

		public SelectionLayoutPaneEditor(InputDriverBase inputs, OutputDriverBase outputs)
		{
			this.inputs = inputs;
			this.outputs = outputs;
		}

		public OutputDriverBase Outputs
		{
			get { return this.outputs; }
		}

		/// <summary>
		/// Builds the device IO and registers the GPI inputs, the GPO outputs and the
		/// resulting domains with the services of the given environment.
		/// </summary>
		/// <param name="environment"></param>
		/// <param name="gpiSubHostDomain"></param>
		/// <param name="ioNumber">IO number of the device</param>
		public void RegisterIO(IEnvironment environment, SubHost gpiSubHostDomain, ushort ioNumber)
		{
            // The builder gets the IO number as its slot number, so the domain is named after
            // ioNumber.
            var deviceIO = new DeviceIOCollection(gpiSubHostDomain, new AddinManagerPaneEditor(environment, ioNumber));
			var gpiIoRegistry = environment.Services.Get<GpiIoRegistry>();
			// First() throws if the built IO has no inputs or outputs; each block maps only to the
			// first GPI and GPO entries.
			gpiIoRegistry.Sources.Register(this.inputs, deviceIO.Inputs.First().NetIO);
            gpiIoRegistry.Dests.Register(this.outputs, deviceIO.Outputs.First().NetIO);

			// Domains are registered after the GPI sources and dests.
			environment.Services.Get<NetManager>().Domains.Register(deviceIO.NetDomains.ToArray());
		}
        public void Show(string preamble)
        {
            Console.WriteLine("{0}{1}", preamble, this.inputs);
            Console.WriteLine("{0}{1}", preamble, this.outputs);
        }
    }
}
