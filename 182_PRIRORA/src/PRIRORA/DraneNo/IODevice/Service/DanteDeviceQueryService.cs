/*
 * Exposes device queries and offline-device operations as a WCF service, each call reading from or
 * acting on shared singletons: DeviceDriverLookup for existing drivers,
 * GlobalDanteDeviceDriversFactory for supported classifications, NetManager for hosts, and builder
 * and destroyer singletons for offline drivers. Driver objects are turned into transport types
 * through the ServiceExtensions methods. Every method tags the thread with a debug name, logs any
 * exception to the shared trace source instead of rethrowing, and clears the name in finally.
 * After a caught exception, array-returning calls yield an empty array and single-object calls
 * yield null or nothing.
 */
namespace PRIRORA.DraneNo.IODevice.Service
{
    using NetworkTypes;
    using Remote;
    using RemotingFramework;
    using PRIRORA;
    using PRIRORA.IONet;
    using PRIRORA.IONet.Domains;
    using PRIRORA.NetworkTypes.IODevice;
    using PRIRORA.Severity;
    using PRIRORA.DraneNo.IODevice.Construction;
    using PRIRORA.DraneNo.IODevice.Destruction;
    using PRIRORA.UtilsLib;
    using System;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;
    using System.ServiceModel;

    /// <summary>
    /// One instance serves all callers and ConcurrencyMode.Multiple lets calls run in parallel, so
    /// the methods keep no per-call fields and touch only the static trace source and the
    /// singletons; the object-graph limit is lifted so large arrays can be serialized.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, AddressFilterMode = AddressFilterMode.Any, ConcurrencyMode = ConcurrencyMode.Multiple, MaxItemsInObjectGraph = int.MaxValue)]
    public class DanteDeviceQueryService : NetworkUtils.Platform.KeepAliveService, IDanteDeviceQueryService
    {
        private static readonly string traceSourceName = "DraneNo.IODevice.Service.DanteDeviceQueryService";
        private static readonly SeverityTraceSource trace = new SeverityTraceSource(traceSourceName);

        /// <summary>
        /// Re-reads the singleton on every access rather than caching it in a field.
        /// </summary>
        private DeviceDriverLookup DeviceLookup => DeviceDriverLookup.Instance;

        string[] IDanteDeviceQueryService.GetSupportedClassificationNames()
        {
            try
            {
                // Set before any work so exceptions logged below happen under this name; the
                // finally block clears it on every exit path, including early returns.
                ThreadManager.AddAndSetDebugName("DanteDeviceQueryService.GetSupportedClassificationNames");
                // Only the Name of each classification key in the factory's supported set is
                // returned.
                return GlobalDanteDeviceDriversFactory.Instance.SupportedClassifications.Keys.Select(classification => classification.Name).ToArray();
            }
            catch (Exception e) { trace.TraceEvent(TraceEventType.Error, 0, $"GetSupportedClassificationNames: Encountered exception: {e}"); }
            finally { ThreadManager.ClearDebugName(); }
            // Reached only when the try block threw.
            return Array.Empty<string>();
        }

        /// <summary>
        /// Returns null when either argument is null, when the classification is not supported, or
        /// when a host with that name already exists; otherwise builds an offline driver from the
        /// settings and returns its info.
        /// </summary>
        DanteDeviceInfo IDanteDeviceQueryService.BuildDevice(string deviceName, string classificationName)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DanteDeviceQueryService.BuildDevice");
                if (deviceName != null && classificationName != null)
                {
                    // The lookup key is built with isInput set to false before checking it against
                    // the supported set.
                    var classification = new Classification(classificationName, isInput: false);
                    if (GlobalDanteDeviceDriversFactory.Instance.SupportedClassifications.ContainsKey(classification))
                    {
                        // Name comparison uses string.Equals, so it is ordinal and case-sensitive:
                        // "Stage" does not block building "stage".
                        if (NetManager.Instance.Hosts.AllHosts.Any(delegate (Host host)
                        {
                            string name = ((Domain)host).Name;
                            return name.Equals(deviceName);
                        }))
                        {
                            return null;
                        }
                        // If the builder returns no driver, the null-conditional call makes the
                        // result null.
                        return OfflineDeviceDriversBuilder.Instance.BuildDeviceDriverFromSettings(new DeviceSettings
                        {
                            Name = deviceName,
                            Classification = classification
                        })?.BuildDanteDeviceInfo();
                    }
                }
            }
            catch (Exception e) { trace.TraceEvent(TraceEventType.Error, 0, $"BuildDevice: Encountered exception: {e}"); }
            finally { ThreadManager.ClearDebugName(); }
            return null;
        }

        void IDanteDeviceQueryService.DestroyOfflineDevice(string deviceName)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DanteDeviceQueryService.DestroyOfflineDevice");
                // The driver is looked up by name and handed directly to the destroyer; the void
                // return means callers cannot tell from the result whether anything was torn down.
                DanteDeviceDriver deviceDriver = DeviceLookup.GetDeviceDriver(deviceName);
                DeviceDriverDestroyer.Instance.TearDownDeviceDriver(deviceDriver);
            }
            catch (Exception e) { trace.TraceEvent(TraceEventType.Error, 0, $"DestroyOfflineDevice: Encountered exception: {e}"); }
            finally { ThreadManager.ClearDebugName(); }
        }

        /// <summary>
        /// The looked-up driver is cast to DeviceDriverBase to reach ForceOfflineSampleRate; a
        /// missing driver or failed cast ends in the logged catch with nothing returned.
        /// </summary>
        void IDanteDeviceQueryService.SetOfflineDeviceSampleRate(string deviceName, SampleRate sampleRate)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DanteDeviceQueryService.SetOfflineDeviceSampleRate");
                ((PRIRORA.IODevice.DeviceDriverBase)DeviceLookup.GetDeviceDriver(deviceName)).ForceOfflineSampleRate(sampleRate);
            }
            catch (Exception e) { trace.TraceEvent(TraceEventType.Error, 0, $"SetOfflineDeviceSampleRate: Encountered exception: {e}"); }
            finally { ThreadManager.ClearDebugName(); }
        }

        DanteDeviceInfo[] IDanteDeviceQueryService.GetDevices(string hostName, bool onlineOnly)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DanteDeviceQueryService.GetDevices");
                // A null hostName returns every device and ignores onlineOnly; otherwise the
                // lookup filters by host and onlineOnly, e.g. GetDevices(null, true) still
                // includes offline devices.
                return (hostName != null ? DeviceLookup.GetDeviceDrivers(hostName, onlineOnly) : DeviceLookup.AllDevices).Select(driver => driver.BuildDanteDeviceInfo()).ToArray();
            }
            catch (Exception e) { trace.TraceEvent(TraceEventType.Error, 0, $"GetDevices: Encountered exception: {e}"); }
            finally { ThreadManager.ClearDebugName(); }
            return Array.Empty<DanteDeviceInfo>();
        }

        DanteDeviceInfo IDanteDeviceQueryService.GetInfoForDevice(string deviceName)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DanteDeviceQueryService.GetInfoForDevice");
                // No null check is needed here because BuildDanteDeviceInfo returns null for a
                // null driver.
                return DeviceLookup.GetDeviceDriver(deviceName).BuildDanteDeviceInfo();
            }
            catch (Exception e) { trace.TraceEvent(TraceEventType.Error, 0, $"GetInfoForDevice: Encountered exception: {e}"); }
            finally { ThreadManager.ClearDebugName(); }
            return null;
        }

        DanteParameterInfo[] IDanteDeviceQueryService.GetParametersForDevice(string deviceName)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DanteDeviceQueryService.GetParametersForDevice");
                // An unknown device gives null through the null-conditional, not an empty array;
                // the empty array below comes only from a caught exception.
                return DeviceLookup.GetDeviceDriver(deviceName)?.BuildDanteParameterCollectionForDevice();
            }
            catch (Exception e) { trace.TraceEvent(TraceEventType.Error, 0, $"GetParametersForDevice: Encountered exception: {e}"); }
            finally { ThreadManager.ClearDebugName(); }
            return Array.Empty<DanteParameterInfo>();
        }

        DanteIoInfo[] IDanteDeviceQueryService.GetIoForDevice(string deviceName)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DanteDeviceQueryService.GetIoForDevice");
                // Same split as above: unknown device gives null, a caught exception gives an
                // empty array.
                return DeviceLookup.GetDeviceDriver(deviceName)?.BuildDanteIoCollectionForDevice();
            }
            catch (Exception e) { trace.TraceEvent(TraceEventType.Error, 0, $"GetIoForDevice: Encountered exception: {e}"); }
            finally { ThreadManager.ClearDebugName(); }
            return Array.Empty<DanteIoInfo>();
        }

        DanteParameterInfo[] IDanteDeviceQueryService.GetParametersForIo(string deviceName, string ioName, bool ioIsInput, uint ioNumber)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DanteDeviceQueryService.GetParametersForIo");
                // Returns null for an unknown device or IO collection name, and an empty array
                // when ioNumber exceeds the number of inputs or outputs.
                return DeviceLookup.GetDeviceDriver(deviceName)?.BuildParametersForDeviceIo(ioName, ioIsInput, ioNumber);
            }
            catch (Exception e) { trace.TraceEvent(TraceEventType.Error, 0, $"GetParametersForIo: Encountered exception: {e}"); }
            finally { ThreadManager.ClearDebugName(); }
            return Array.Empty<DanteParameterInfo>();
        }

        /// <summary>
        /// The empty nested class pairs the implementation type with its contract and is exported
        /// to MEF composition as IDescribesService.
        /// </summary>
        [Export(typeof(IDescribesService))]
        private class QueryServiceDescriptor : ServiceDescriptor<DanteDeviceQueryService, IDanteDeviceQueryService>
        {
        }
    }
}
