/*
 * Pairs Dante routing devices with hosted DanteDeviceDriver objects by matching the routing
 * device's provisional name to the driver's name. The link is attempted from both sides, so the
 * order in which the two appear does not matter. A newly integrated or renamed driver looks up an
 * existing routing device, and a newly created routing device is pushed to all drivers with that
 * name. When a routing device is destroyed, every driver that holds it has the link cleared.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace DraneNo.IODevice;

[PartCreationPolicy(CreationPolicy.Shared)]
[Export(typeof(DeviceComponentBuilder))]
internal sealed class RoutingDeviceAssigner : DeviceComponentBuilder
{
	private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("DraneNo.IODevice.Routing.RoutingDeviceAssigner", SourceLevels.Information);

	/// <summary>
	/// The subscriptions are made once, at construction. Because the part is MEF-shared, only one
	/// set of handlers is attached.
	/// </summary>
	public RoutingDeviceAssigner()
	{
		Devices.DeviceCreated += OnRoutingDeviceCreated;
		Devices.DeviceDestroyed += OnRoutingDeviceDestroyed;
	}

	/// <summary>
	/// Takes the first routing device whose provisional name equals the driver's name. Example: a
	/// driver named "Stage" that is integrated after a routing device named "Stage" already exists
	/// gets linked here. If the driver comes first, the lookup finds nothing and the link is made
	/// later in OnRoutingDeviceCreated.
	/// </summary>
	private void TryAssignExistingRoutingDeviceToNewDeviceDriver(DanteDeviceDriver deviceDriver)
	{
		PriroraAssert.Assert(deviceDriver != null);
		RoutingDevice routingDevice = RoutingDevice.GetAllRoutingDevices().FirstOrDefault(r => r.Names.ProvisionalName == deviceDriver.Name);
		if (routingDevice == null)
		{
			Tracer.TraceEvent(TraceEventType.Verbose, 0, "TryAssignExistingRoutingDeviceToNewDeviceDriver: Found no routing device to assign {0} to.", deviceDriver);
		}
		else
		{
			deviceDriver.DanteRoutingDeviceHost.RoutingDevice = routingDevice;
			Tracer.TraceEvent(TraceEventType.Verbose, 0, "TryAssignExistingRoutingDeviceToNewDeviceDriver: Assigned existing Dante routing device [{0}] to new driver [{1}].", routingDevice, deviceDriver);
		}
	}

	/// <summary>
	/// This assigns the routing device to every driver with a matching name. A driver that already
	/// holds a different routing device is overwritten.
	/// </summary>
	private void TryAssignNewRoutingDeviceToExistingDeviceDrivers(RoutingDevice routingDevice)
	{
		PriroraAssert.Assert(routingDevice != null);
		string routingDeviceName = routingDevice.Names.ProvisionalName;
		DanteDeviceDriver[] array = FindDeviceDriversByName(routingDeviceName);
		if (array.Length == 0)
		{
			Tracer.TraceEvent(TraceEventType.Verbose, 0, "TryAssignNewRoutingDeviceToExistingDeviceDrivers: Found no existing drivers to assign {0} to.", routingDeviceName);
			return;
		}
		DanteDeviceDriver[] array2 = array;
		foreach (DanteDeviceDriver obj in array2)
		{
			obj.DanteRoutingDeviceHost.RoutingDevice = routingDevice;
			Tracer.TraceEvent(TraceEventType.Verbose, 0, "TryAssignNewRoutingDeviceToExistingDeviceDrivers: Assigned new Dante routing device [{0}] to existing driver [{1}].", routingDevice, obj);
		}
	}

	/// <summary>
	/// ToArray takes a fixed snapshot of the matching drivers before the loop clears the very
	/// property that the query filters on.
	/// </summary>
	private void DeassignRoutingDeviceFromDeviceDrivers(RoutingDevice routingDevice)
	{
		PriroraAssert.Assert(routingDevice != null);
		DanteDeviceDriver[] array = FindDeviceDriversByRoutingDevice(routingDevice).ToArray();
		DanteDeviceDriver[] array2 = array;
		foreach (DanteDeviceDriver danteDeviceDriver in array2)
		{
			danteDeviceDriver.DanteRoutingDeviceHost.RoutingDevice = null;
			Tracer.TraceEvent(TraceEventType.Verbose, 0, "DeassignRoutingDeviceFromDeviceDrivers: Deassigned Dante routing device [{0}] from driver [{1}].", routingDevice, danteDeviceDriver);
		}
	}

	/// <summary>
	/// Names are compared with exact, case-sensitive string equality. An empty result is a valid
	/// outcome, and the caller checks for it.
	/// </summary>
	private DanteDeviceDriver[] FindDeviceDriversByName(string routingDeviceName)
	{
		PriroraAssert.Assert(!string.IsNullOrEmpty(routingDeviceName), "!string.IsNullOrEmpty(routingDeviceName)");
		DanteDeviceDriver[] array = (from d in DanteDevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>()
			where d.Name == routingDeviceName
			select d).ToArray();
		PriroraAssert.Assert(array != null, "deviceDrivers != null");
		return array;
	}

	/// <summary>
	/// The query is lazy, so the hosted devices are filtered only when the result is enumerated.
	/// </summary>
	private IEnumerable<DanteDeviceDriver> FindDeviceDriversByRoutingDevice(RoutingDevice routingDevice)
	{
		PriroraAssert.Assert(routingDevice != null, "routingDevice != null");
		IEnumerable<DanteDeviceDriver> enumerable = from d in DanteDevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>()
			where d.DanteRoutingDeviceHost.RoutingDevice == routingDevice
			select d;
		PriroraAssert.Assert(enumerable != null, "deviceDrivers != null");
		return enumerable;
	}

	/// <summary>
	/// The base class runs first, then the driver is matched against any routing device that
	/// already exists.
	/// </summary>
	protected override void HandleDeviceIntegrated(DanteDeviceDriver danteDeviceDriver)
	{
		base.HandleDeviceIntegrated(danteDeviceDriver);
		TryAssignExistingRoutingDeviceToNewDeviceDriver(danteDeviceDriver);
	}

	protected override void HandleDeviceNameChanged(DanteDeviceDriver danteDeviceDriver)
	{
		base.HandleDeviceNameChanged(danteDeviceDriver);
		// A renamed driver is matched only when it has no routing device yet. An existing link is
		// kept even if the new name no longer matches.
		if (danteDeviceDriver?.DanteRoutingDeviceHost != null && danteDeviceDriver.DanteRoutingDeviceHost.RoutingDevice == null)
		{
			TryAssignExistingRoutingDeviceToNewDeviceDriver(danteDeviceDriver);
		}
	}

	/// <summary>
	/// The event argument is passed on without a null check, and the called methods assert that the
	/// routing device is non-null.
	/// </summary>
	private void OnRoutingDeviceCreated(object sender, RoutingDeviceEventArgs e)
	{
		TryAssignNewRoutingDeviceToExistingDeviceDrivers(e.RoutingDevice);
	}

	private void OnRoutingDeviceDestroyed(object sender, RoutingDeviceEventArgs e)
	{
		DeassignRoutingDeviceFromDeviceDrivers(e.RoutingDevice);
	}
}
