using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IODevice;
using PRIRORA.Severity;

namespace KvmCardProxy
{
	/// <summary>
	/// Represents a virtual KVM card proxy, backed by dummy GPI inputs and GPO outputs.
	/// </summary>
	class XmlFileCollectionPaneEditor : PRIRORA.KvmCardProxy.KvmCardProxy
    {
        private readonly SelectionLayoutPaneEditor gpio;

        /// <summary>
        /// Built without a level, unlike the physical proxy's trace source, so it uses the library
        /// default.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("VirtualKvmCardProxy");

        /// <summary>
        /// Initializes a new instance of <see cref="XmlFileCollectionPaneEditor"/>.
        /// </summary>
        /// <param name="cardId"></param>
        /// <param name="slot"></param>
        public XmlFileCollectionPaneEditor(string cardId, SurfaceId slot)
			: base(cardId, slot)
		{
            // Both dummy blocks share this class's static trace source.
            var inputs = new OptionsPaneEditor(trace);
            var outputs = new SymbolFactoryPaneEditor(trace);
            gpio = new SelectionLayoutPaneEditor(inputs, outputs);
		}
		
		protected override void BuildAndRegisterGpiIO(IEnvironment environment, SubHost gpiSubHostDomain, ushort ioNumber)
		{
            // Unlike the physical proxy, registration is unconditional, whatever the connectivity
            // mode.
            gpio.RegisterIO(environment, gpiSubHostDomain, ioNumber);
		}

        public override void ClearAllGpos()
        {
            gpio.Outputs.ResetAll();
        }
	}
}
