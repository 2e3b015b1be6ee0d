/*
 * Top-level container for the Dante environment, holding a recalibrate-all switch, service
 * discovery and the shared device registry as children. Load builds the switch control and binds
 * it to its network function.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public sealed class DanteEnvironmentViewModel: ContainerViewModel
    {
        private readonly LedSwitchAssignerControlViewModel RecalibrateAllOwnedViewModel;
        private readonly ServiceDiscoveryViewModel ServiceDiscoveryViewModel;

        public DanteEnvironmentViewModel()
        {
            AddChildren(RecalibrateAllOwnedViewModel = new LedSwitchAssignerControlViewModel(),
                        ServiceDiscoveryViewModel = new ServiceDiscoveryViewModel(),
                        DanteDevicesRegistry);
        }

        public LedSwitchAssignerControlViewModel RecalibrateAllOwned { get { return RecalibrateAllOwnedViewModel; } }
        public ServiceDiscoveryViewModel ServiceDiscovery { get { return ServiceDiscoveryViewModel; } }
        /// <summary>
        /// Returns the singleton registry, so it is the same object that the constructor registers
        /// as a child.
        /// </summary>
        public DanteDevicesRegistryViewModel DanteDevicesRegistry { get { return DanteDevicesRegistryViewModel.Instance; } }

        public override void Load()
        {
            base.Load();

            // The control is built inside a Utility scope with regular and index zero, and the
            // scope is disposed before the function assignment below.
            using (var functionIdScope = new AssignerScope() { Regularity = AssignerRegularity.Utility, Regular = 0, Index = 0 })
            {
                RecalibrateAllOwned.BuildAssignerControl(functionIdScope, "RecalibrateAllOwned");
            }
            // The function is addressed with DanteDevices regularity, unlike the Utility scope used to
            // build the control.
            RecalibrateAllOwned.AssignControlToFunction(new NetworkFunctionId(new FunctionId("RecalibrateAllOwned", AssignerRegularity.DanteDevices, 0, 0), AssignerFunctionsHelper.FunctionsLocation));
        }
    }
}
