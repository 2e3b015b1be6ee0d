using TempestEmberPlus;

namespace PRIRORA.TempestEmberPlus
{
    public class TempestEmberPlusServiceManager
    {
        public TempestEmberPlusServiceManager()
        {
            // Creates the service on the default port 9096 with the whole tree under it; the port
            // knob then overrides this below.
            ushort serviceId = EmberPlus.EmberPlusServiceManager.Instance.CreateService(9096, new ReferenceInfoAssistantService());

            ushort[] nodePath = new ushort[1];

            var assistant = new DeviceCollectionAssistantService(serviceId, "Main");
            var portIndexAssistant = new EditorQueueAssistantService(serviceId, "Main");
            var nodeHideAssistant = new DeploymentAttributeAssistantService(serviceId, nodePath, "MainGPIO");
            var inverter = new AssignerLib.Adaptors.InvertSwitch(nodeHideAssistant.GenericAssignerFunction.Id, "EmberPlusNodeEnable.MainGPIO", new[] { "EPNE", "EmberPlus Node Enable" }, false, NetworkTypes.AssignerFunctionLocation.Local);

            // Port and hidden state are pushed from the assistants' current values before
            // starting, so the service opens on the configured port with the node already hidden
            // or shown.
            EmberPlus.EmberPlusServiceManager.Instance.UpdateServicePort(serviceId, portIndexAssistant.CurrentIntValue);
            EmberPlus.EmberPlusServiceManager.Instance.UpdateServiceNodeHidden(serviceId, nodePath, nodeHideAssistant.CurrentBoolValue.BoolValue);
            // Starts only when the enable switch is on; otherwise the service stays created but
            // stopped.
            if (assistant.CurrentBoolValue.BoolValue) { EmberPlus.EmberPlusServiceManager.Instance.StartService(serviceId); }
            EmberPlus.Diagnostics.CommandBuilder.Init();
        }
    }
}
