/*
 * Publishes a read-only menu value, keyed by the given id plus a fixed suffix, that starts as the
 * Unknown DSP hardware variant.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace AudioEngine
{
	internal class ContextFactory : AssignerFunction
	{
		/// <inheritdoc />
		public ContextFactory(string id) : base(
			$"{id}DspHwVariant", 
			AssignerRegularity.Base,
			0,
			0,
			DisplayAs.Menu,
			versionMap)
		{
		}

		private static readonly EnumValueEventArgs<DspHardwareVariant> versionMap = new EnumValueEventArgs<DspHardwareVariant>(DspHardwareVariant.Unknown);

		/// <summary>
		/// Incoming input is ignored, so displays can read this value but never change it.
		/// </summary>
		protected override void Input(ValueEventArgs e)
		{
			// read only
		}
	}
}
