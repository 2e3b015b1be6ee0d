using System;
using System.Globalization;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace KvmCardProxy
{
	/// <summary>
	/// Builds the <see cref="DeviceIO"/> of a KVM card proxy: one IO domain holding one
	/// component per destination.
	/// </summary>
	class AddinManagerPaneEditor : DeviceIOBuilder
	{
		NetManager netManager;

		readonly ushort slotNumber;

		/// <summary>
		/// Equals int.MaxValue and is passed as the last argument to every Io and Component built
		/// here.
		/// </summary>
		public const int defaultPort = 2147483647;


		/// <summary>
		/// Initializes a new instance of <see cref="AddinManagerPaneEditor"/>.
		/// </summary>
		/// <param name="environment"></param>
		/// <param name="slotNumber"></param>
		public AddinManagerPaneEditor(IEnvironment environment, ushort slotNumber)
		{
			PriroraAssert.Assert(environment != null);

			netManager = environment.Services.Get<NetManager>();
			PriroraAssert.Assert(netManager != null);

			this.slotNumber = slotNumber;
		}


		/// <summary>
		/// Build the <see cref="DeviceIO"/> instances associated with this card.
		/// Construct a complete <see cref="DeviceIO"/> object, consisting of the IO domain
		/// and one component per destination.
		/// </summary>
		public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
		{
			// ListPciture receives the nested address plus a factory lambda, so BuildIoDomain runs
			// only when ListPciture invokes the factory.
			var io = ListPciture(ioFamilyProfile.Slot.Address.CreateNested(slotNumber, ioFamilyProfile.IoStyle),
				() => BuildIoDomain(ioFamilyProfile));
			// Port numbers are 1-based, giving 1..12 for both supported styles; each component
			// address nests under the IO domain address.
			var components = Enumerable.Range(1, NumDestsFor(ioFamilyProfile))
				.Select(portNum => (ushort)portNum)
				.Select(portNum => ListPciture(io.Address.CreateNested(portNum, default(IoStyle)),
					() => BuildPortComponent(io, portNum)))
				.ToArray();
			return new[] {new DeviceIO(io, components)};
		}

		/// <summary>
		/// Build the IO domain for this card.
		/// </summary>
		/// <param name="ioFamilyProfile"></param>
		/// <returns></returns>
		private Io BuildIoDomain(IoFamilyProfile ioFamilyProfile)
		{
			PriroraAssert.Assert(ioFamilyProfile != null);
			// The domain's name is the slot number written with the invariant culture, e.g. slot 3
			// gives "3".
			return new Io(ioFamilyProfile.Slot, slotNumber, ioFamilyProfile.IoStyle, slotNumber.ToString(CultureInfo.InvariantCulture),
				Signals.AnalogPort, defaultPort);
		}

		/// <summary>
		/// Build the port component with the given number within the specified IO domain.
		/// </summary>
		/// <param name="io"></param>
		/// <param name="portNum"></param>
		/// <returns></returns>
		private Component BuildPortComponent(Io io, ushort portNum)
		{
			PriroraAssert.Assert(io != null);
            return new Component(io, portNum, portNum.ToString(CultureInfo.InvariantCulture), Signals.AnalogPort, defaultPort);
		}

		/// <summary>
		/// Returns the number of destinations for the specified I/O profile.
		/// </summary>
		/// <param name="ioFamilyProfile"></param>
		/// <returns></returns>
		private static int NumDestsFor(IoFamilyProfile ioFamilyProfile)
		{
			// Any IO style other than HdSdi or Nanozed throws, so BuildDeviceIO fails for
			// unsupported profiles.
			switch (ioFamilyProfile.IoStyle)
			{
				case IoStyle.HdSdi:
				{
					return 12;
				}
				case IoStyle.Nanozed:
				{
					return 12;
				}
				default:
				{
					throw new InvalidOperationException("Invalid I/O style");
				}
			}
		}

		/// <summary>
		/// Disposes of unmanaged (and managed, optionally) resources. 
		/// </summary>
		/// <param name="canDisposeManagedResources"></param>
		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				// The managed reference is dropped only on explicit disposal; base.Dispose runs
				// even if this throws.
				if (canDisposeManagedResources)
				{
					netManager = null;
				}
			}
			finally
			{
				base.Dispose(canDisposeManagedResources);
			}
		}
	}
}
