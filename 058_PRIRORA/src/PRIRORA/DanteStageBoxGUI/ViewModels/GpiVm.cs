/*
 * Represents one general-purpose input as a container holding a single LED switch, assigned under
 * the name "State"; GpiNumber is its index within scopes prefixed "Input.".
 */
using PRIRORA.DanteStageBoxGUI.ViewModels.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

// ReSharper disable once CheckNamespace
namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeNamePrefix("Input.")]
    public class GpiVm : ContainerViewModel, IGpiVm
    {
        [ScopeIndexSpecifierProperty]
        public int GpiNumber { get; set; }

        [AssignableGpiInputControl("State")]
        public LedSwitchAssignerControlViewModel GpInput { get; private set; }


        public GpiVm() => AddChildren(
            GpInput = new LedSwitchAssignerControlViewModel());
    }
}
