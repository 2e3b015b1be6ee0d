using System;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using System.Linq;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace DanteStageBox.Driver
{
	/// <summary>
	/// <see cref="DeviceIOBuilder"/> that builds the input and output I/O objects, numbered from 1.
	/// </summary>
	internal sealed class NumberedDeviceIOBuilder : DeviceIOBuilder
	{
		private ushort inputCount;

		private ushort outputCount;

		public NumberedDeviceIOBuilder()
		{
		}

		/// <summary>
		/// Number of input channels.
		/// </summary>
		public ushort InputCount
		{
			get => inputCount;
			set => inputCount = value;
		}

		/// <summary>
		/// Number of output channels.
		/// </summary>
		public ushort OutputCount
		{
			get => outputCount;
			set => outputCount = value;
		}

		public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
		{
			switch (ioFamilyProfile.IoStyle)
			{
				case IoStyle.None:
					throw new ArgumentException();

				case IoStyle.Digital:
					// Channel numbers start at 1, so an InputCount of 8 yields channels 1 to 8; a
					// count of zero yields an empty array.
					return
						Enumerable.Range(1, InputCount)
							.Select(i => new VectorTokenPaneEditor(ioFamilyProfile.Slot, i))
							.ToArray();

				case IoStyle.Overload:
					// Overload channels are sized by OutputCount and also numbered from 1.
					return
						Enumerable.Range(1, OutputCount)
							.Select(i => new NetworkLoaderPaneEditor(ioFamilyProfile.Slot, i))
							.ToArray();

				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}

	/// <summary>
	/// Base class for the <see cref="DeviceDriverFactory"/> to build the <see cref="DanteStageBox"/> devices.
	/// </summary>
	internal abstract class StageBoxDriverFactory<TDevice> : DeviceDriverFactory
	{
		public sealed override DanteDeviceClassification DeviceClassification => classification;

		public sealed override Type DeviceType => typeof(TDevice);

		protected abstract DeviceDriverBase BuildDevice(DeviceDriverConstructionArgs args);

		/// <summary>
		/// Host and index are bundled into construction args so subclasses only implement
		/// BuildDevice.
		/// </summary>
		protected sealed override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
		{
			return BuildDevice(new DeviceDriverConstructionArgs(host, indexOnHost));
		}

		/// <summary>
		/// Initializes an instance of <see cref="StageBoxDriverFactory{TDevice}"/>.
		/// </summary>
		protected StageBoxDriverFactory(DanteDeviceClassification classification)
		{
			// Fixed for the life of the factory; the sealed overrides expose this value and the
			// TDevice type to the driver framework.
			this.classification = classification;
		}

		private readonly DanteDeviceClassification classification;
	}
}
