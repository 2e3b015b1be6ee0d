/*
 * Identifies the A16.D16 device type: it passes that key to the base classification, offers a
 * default display name and reports its model identifier.
 */
namespace PRIRORA.A16_D16.Driver
{
	using System.Collections.Generic;

	using DanteFacade;

	using NetworkTypes.IODevice;

	using PRIRORA.DraneNo.IODevice;

	public sealed class DeviceClassification : PriroraDeviceClassification
	{
		private static readonly Id64 modelId = new Id64(new byte[] { 0, 0, 0, 0, 0, 0xAB, 0x17, 0x99 });

		public DeviceClassification()
			: base("A16.D16")
		{
		}

		public override IEnumerable<Id64> ModelIds
		{
			// Yields exactly one identifier, so this type matches a single model.
			get { yield return modelId; }
		}

		public override string DefaultName => "PRIRORA-NetIO-SBa16d16";
	}
}
