using TempestEmberPlus;

namespace PRIRORA.TempestEmberPlus
{
    public class TempestEmberPlusServiceManager
    {
        public TempestEmberPlusServiceManager()
        {
            // Creates the service on the default port 9096 with the whole tree under it; the port
            // knob then overrides this below.
            ushort serviceId = EmberPlus.EmberPlusServiceManager.Instance.CreateService(9096, new EmberPlusRootNode());

            ushort[] nodePath = new ushort[1];

            var enabledFunction = new EmberPlusServiceEnabledFunction(serviceId, "Main");
            var portFunction = new EmberPlusServicePortFunction(serviceId, "Main");
            var nodeHideFunction = new EmberPlusNodeHideFunction(serviceId, nodePath, "MainGPIO");
            var inverter = new AssignerLib.Adaptors.InvertSwitch(nodeHideFunction.GenericAssignerFunction.Id, "EmberPlusNodeEnable.MainGPIO", new[] { "EPNE", "EmberPlus Node Enable" }, false, NetworkTypes.AssignerFunctionLocation.Local);

            // Port and hidden state are pushed from the functions' current values before
            // starting, so the service opens on the configured port with the node already hidden
            // or shown.
            EmberPlus.EmberPlusServiceManager.Instance.UpdateServicePort(serviceId, portFunction.CurrentIntValue);
            EmberPlus.EmberPlusServiceManager.Instance.UpdateServiceNodeHidden(serviceId, nodePath, nodeHideFunction.CurrentBoolValue.BoolValue);
            // Starts only when the enable switch is on; otherwise the service stays created but
            // stopped.
            if (enabledFunction.CurrentBoolValue.BoolValue) { EmberPlus.EmberPlusServiceManager.Instance.StartService(serviceId); }
            EmberPlus.Diagnostics.CommandBuilder.Init();
        }
    }
}
