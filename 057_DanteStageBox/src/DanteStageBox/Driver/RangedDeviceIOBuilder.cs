using System;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.IODevice;
using PRIRORA.DraneNo;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DanteStageBox.Driver;

namespace DanteStageBox.Driver
{
	sealed class RangedDeviceIOBuilder : AudioDeviceIOBuilder
	{
		readonly DanteChannelRanges channelRanges;

		public RangedDeviceIOBuilder(DanteChannelRanges channelRanges) { this.channelRanges = channelRanges; }

		public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
		{
			var slot = ioFamilyProfile.Slot;
			// Only the Output profile (the device's transmitted channels) builds channels, numbered
			// from 1 up to InputCount within channelRanges; Input yields none, and None is rejected.
			switch (ioFamilyProfile.IoStyle)
			{
				case IoStyle.None:
					throw new ArgumentException();
				case IoStyle.Output:
					return CompensatedInputChannelDriver.createArray(slot, InputCount, channelRanges).ToArray();
				case IoStyle.Input:
					return new DeviceIO[0];
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
