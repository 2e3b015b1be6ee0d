/*
 * Represents one general-purpose output: a "State" LED switch plus its own ownership block, both
 * created and added as children in the constructor, with GpoNumber as the scope index under the
 * "Output." prefix.
 */
using PRIRORA.DanteStageBoxGUI.ViewModels.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

// ReSharper disable once CheckNamespace
namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeNamePrefix("Output.")]
    public class GpoVm : ContainerViewModel, IGpoVm
    {

        [ScopeIndexSpecifierProperty]
        public int GpoNumber { get; set; }

        [AssignableGpiOutputControl("State")]
        public LedSwitchAssignerControlViewModel GpOutput { get; private set; }

        /// <summary>
        /// Exposes the readonly field only through the IOwnership interface, so outside code can
        /// read the ownership block but never replace it.
        /// </summary>
        [AssignableComponent("Ownership")]
        public IOwnership Ownership => OwnershipVm;

        
        private readonly GpoOwnershipViewModel OwnershipVm;
        

        public GpoVm()
        {
            AddChildren(
                GpOutput = new LedSwitchAssignerControlViewModel(),
                OwnershipVm = new GpoOwnershipViewModel());
        }
    }
}
