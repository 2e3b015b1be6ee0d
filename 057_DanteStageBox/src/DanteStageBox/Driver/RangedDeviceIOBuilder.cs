using System;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.IODevice;
using PRIRORA.DraneNo;
using PRIRORA.DraneNo.IODevice.Construction;

namespace DanteStageBox.Driver
{
	sealed class RangedDeviceIOBuilder : AudioDeviceIOBuilder
	{
		readonly DanteChannelRanges channelRanges;

		public RangedDeviceIOBuilder(DanteChannelRanges channelRanges) { this.channelRanges = channelRanges; }

		public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
		{
			var slot = ioFamilyProfile.Slot;
			// Only RxAndTx builds channels, numbered from 1 up to InputCount within channelRanges.
			// TxOnly yields none, and NoIo is rejected.
			switch (ioFamilyProfile.IoStyle)
			{
				case IoStyle.NoIo:
					throw new ArgumentException();
				case IoStyle.RxAndTx:
					return PartitionSettingsPluginEventArgs.UnregisterBitmapAndDeleteImage(slot, 1, InputCount, channelRanges).ToArray();
				case IoStyle.TxOnly:
					return new DeviceIO[0];
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
