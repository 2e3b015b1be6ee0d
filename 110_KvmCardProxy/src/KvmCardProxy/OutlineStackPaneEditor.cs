using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IODevice;
using System.Diagnostics;
using PRIRORA.Severity;

namespace KvmCardProxy
{
	/// <summary>
	/// Represents a physical KVM card proxy.  Its GPIO is only registered when the card's
	/// surface is physically connected.
	/// </summary>
	class OutlineStackPaneEditor : PRIRORA.KvmCardProxy.KvmCardProxy
    {
        private readonly SelectionLayoutPaneEditor gpio;
        private readonly SurfaceId surfaceId;

        /// <summary>
        /// Static, so every physical proxy shares one trace source at Information level.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("PhysicalKvmCardProxy", System.Diagnostics.SourceLevels.Information);

        /// <summary>
        /// Initializes a new instance of <see cref="OutlineStackPaneEditor"/>.
        /// </summary>
        /// <param name="cardId"></param>
        /// <param name="slot"></param>
        public OutlineStackPaneEditor(string cardId, SurfaceId slot)
			: base(cardId, slot)
		{
            surfaceId = slot;
            // Both driver blocks take the surface ID, which picks the physical or virtual
            // regularity for their Assigner functions.
            var inputs = new ReferenceServicePaneEditor(slot);
            var outputs = new MethodTablePaneEditor(slot);
            gpio = new SelectionLayoutPaneEditor(inputs, outputs);
		}
		
		/// <summary>
		/// Prints debug information using Console.WriteLine.
		/// </summary>
		/// <param name="preamble"></param>
		public override void Show(string preamble)
		{
            base.Show(preamble);
            Console.WriteLine("{0}GPIO:", preamble);
            gpio.Show(preamble + "  ");
		}

		protected override void BuildAndRegisterGpiIO(IEnvironment environment, SubHost gpiSubHostDomain, ushort ioNumber)
		{
            // GPIO is registered only for physically connected surfaces; any other mode is logged
            // as an error and the card gets no routable IO.
            if (surfaceId.ConnectivityMode == ConnectivityMode.Physical)
            {
                gpio.RegisterIO(environment, gpiSubHostDomain, ioNumber);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "BuildAndRegisterGpiIO: Can't register card with surface ID {0}", new object[] { surfaceId });
            }
        }

        public override void ClearAllGpos()
        {
            // Only the outputs are reset; input states stay as last received from the card.
            gpio.Outputs.ResetAll();
        }
    }
}
