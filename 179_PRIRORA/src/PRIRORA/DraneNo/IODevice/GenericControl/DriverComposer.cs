/*
 * Wires up Dante device support. ComposeDriver creates a DanteDevicesMonitor and publishes it to
 * the attention-LED controller's queue. It then registers device-control and parameter-controller
 * factories and creates a centralised recalibrate-all switch. Finally it builds the SNMP health
 * monitor around that same DanteDevicesMonitor and registers its GetHealthData as the local
 * network IO status source in the health data cache.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.CmdInterp;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IONet.GenericControl;
using PRIRORA.IONet.GenericControl.Construction;
using PRIRORA.NetworkTypes;
using PRIRORA.SystemHealthMonitor;
using PRIRORA.DraneNo.IODevice.GenericControl.Construction;
using PRIRORA.DraneNo.IODevice.GenericControl.Snmp;
using PRIRORA.UtilsLib;
using System.Linq;
using DraneNo.IODevice.GenericControl;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            DanteDevicesMonitor danteDevicesMonitor = new DanteDevicesMonitor(); // instantiate before any of the other stuff we're going to create here.
            GlobalClearAllAttentionLedsPluginController.ResolveTreeNode.PublishQueue(danteDevicesMonitor);

            RegisterDeviceControlComponentFactories();
            RegisterParameterControllerFactories();

            CreateRecalibrateAllSwitch();
           
            // The health monitor subscribes to this instance's AllocatedIndicesChanged event, so
            // it must receive the monitor created above.
            DanteDevicesSnmpHealthMonitor snmpHealthMonitor = new DanteDevicesSnmpHealthMonitor(danteDevicesMonitor);
            // Registered as a delegate, so the cache obtains data by calling GetHealthData rather
            // than holding a copy.
            PRIRORA.UtilsLib.Singleton<PRIRORA.SystemHealthMonitor.DataCache>.Instance.RegisterLocalDataSource(PRIRORA.SystemHealthMonitor.SysHealthInfoType.NetworkIOStatus, new DataCache.GetDataDelegate(snmpHealthMonitor.GetHealthData));
        }        

        private static void RegisterParameterControllerFactories()
        {
            ParameterControllerFactory[] paramCF =
            {
                new LocalOwnershipStateParameterControllerFactory(),
                new OwnerNameParameterFactory(),
                new AnalogueInputModeParameterControllerFactory(),
                new LedColourParameterControllerFactory()
            };
            IONet.GenericControl.Profiler.Instance.RegisterParameterControllerFactories(paramCF);
        }        

        private static void RegisterDeviceControlComponentFactories()
        {
            PRIRORA.IODevice.GenericControl.DeviceControlComponentFactoryRegistry.Instance.RegisterFactories(
                new DeviceHasBeenBrowsedAssignerFunction.Factory(),
                new DeviceIpAddressesAssignerFunction.Factory(),
                new DeviceManufacturerAssignerFunction.Factory(),
                new DeviceModelAssignerFunction.Factory(),
                new DeviceSampleRateAssignerFunction.Factory());
        }

        private static void CreateRecalibrateAllSwitch()
        {
            const AssignerRegularity regular = AssignerRegularity.DanteDevices;
            const AssignerFunctionLocation assignerCentralLocation = AssignerFunctionLocation.Centralised;

            // The DanteDevices regularity with both indices zero at the centralised location. The
            // event switch and the press-hold switch below are both built on this one id.
            NetworkFunctionId recalibrateAllFunctionId = new NetworkFunctionId("RecalibrateAllOwned", regular, 0, 0, assignerCentralLocation);
            // The object is not stored; pressing it runs RecalibrateAllOwnedDevices.
            new EventTriggerSwitchAssignerFunction(
                recalibrateAllFunctionId,
                new[] {"RcAl", "Recalibrate All"},
                RecalibrateAllOwnedDevices,
                null,
                null,
                LedStatus.On,
                LedColourType.White);

            new PressHoldSwitch(
                recalibrateAllFunctionId,
                "RecalibrateAllOwned.PressHold",
                false,
                false,
                null,
                assignerCentralLocation);
        }

        private static void RecalibrateAllOwnedDevices()
        {
            // Requests a set of true on every hosted device implementing
            // IHasRecalibrateAllParameter, with no ownership filter in this code; devices whose
            // parameter is null are skipped by the null-conditional.
            DanteDevicesHost.Instance.HostedDevices.OfType<IHasRecalibrateAllParameter>()
                .ForEach(device => device.RecalibrateAllParameter?.RequestSet(true));
        }
    }
}
