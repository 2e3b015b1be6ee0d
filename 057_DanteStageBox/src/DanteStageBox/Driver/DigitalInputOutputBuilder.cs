/*
 * Builds a stage box's per-slot I/O objects. The digital builder turns the digital style into
 * input objects split by the given Dante channel ranges and gives the overload style none. The
 * analog builder supplies input and output channels for its generic base to place in the slot.
 */
using PRIRORA.DraneNo;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DanteStageBox.Driver
{
	/// <summary>
	/// Builds the I/O objects for the different <see cref="IoStyle"/> on the <see cref="DanteStageBox"/>.
	/// </summary>
	internal sealed class DigitalInputOutputBuilder : AudioDeviceIOBuilder
	{
		private readonly DanteChannelRanges channelRanges;

		public DigitalInputOutputBuilder(DanteChannelRanges channelRanges)
		{
			this.channelRanges = channelRanges;
		}

		public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
		{
			var slot = ioFamilyProfile.Slot;

			switch (ioFamilyProfile.IoStyle)
			{
				// A profile with no style is rejected, and any style other than the three handled
				// raises an out-of-range error.
				case IoStyle.None:
					throw new ArgumentException();

				case IoStyle.Digital:
					return PageStackPaneEditor.CloneConditionAndSplitFunction(slot, InputCount, channelRanges).ToArray();

				case IoStyle.Overload:
					return new DeviceIO[0];

				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}

	/// <summary>
	/// Builds the I/O objects for the analog style on the <see cref="DanteStageBox"/>.
	/// </summary>
	internal sealed class AnalogInputOutputBuilder : AudioDeviceIOBuilder<TemplateLoaderPaneEditor, PackageLoaderPaneEditor>
	{
		/// <summary>
		/// These analog inputs are the TemplateLoaderPaneEditor objects that the automated gain
		/// sweep looks for when it sets gains.
		/// </summary>
		protected override IEnumerable<TemplateLoaderPaneEditor> BuildInputChannels(Slot slot)
		{
			return TemplateLoaderPaneEditor.CloneConditionAndSplitFunction(slot, InputCount);
		}

		protected override IEnumerable<PackageLoaderPaneEditor> BuildOutputChannels(Slot slot)
		{
			return PackageLoaderPaneEditor.CloneConditionAndSplitFunction(slot, OutputCount);
		}
	}
}
