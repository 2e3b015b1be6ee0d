/*
 * Models single GPIO pins as view models: one input type and two output types, one with ownership
 * and one without. Each object takes a label fixed at construction, and GpioRangeViewModel sets
 * its 1-based index after construction. Each one creates its LED switch and registers it as a
 * child. The "Input." or "Output." scope prefix, together with the index property, scopes the
 * "State" binding. Only the owned output also creates a GpioOutputOwnershipViewModel, which it
 * exposes through IOwnership.
 */
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.MixedFormatStageBox.ViewModels.Annotations;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    [ScopeNamePrefix("Input.")]
    public class GpioInputViewModel : ContainerViewModel, IGpiVm, IHasLabel
    {
        private readonly string label;

        public GpioInputViewModel(string label)
        {
            this.label = label;
            // The switch is assigned inside the AddChildren call, so the instance exposed by
            // GpInput is the same one registered as a child.
            AddChildren(GpInput = new LedSwitchAssignerControlViewModel());
        }

        public string Label
        {
            get { return label; }
        }

        /// <summary>
        /// Set through an object initializer as 1 up to the input count. It is tagged as the scope
        /// index specifier for this input's bindings.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int GpiNumber { get; set; }

        #region GPI Control

        [AssignableGpioInputControl("State")]
        public LedSwitchAssignerControlViewModel GpInput { get; private set; }
        #endregion
    }

    [ScopeNamePrefix("Output.")]
    public class GpioOutputViewModel : ContainerViewModel, IGpoVm, IOwnable, IHasLabel
    {
        private readonly GpioOutputOwnershipViewModel ownership;
        private readonly string label;

        public GpioOutputViewModel(string label)
        {
            this.label = label;
            // Both the switch and the ownership model become children. The ownership model is also
            // kept in a field because Ownership exposes it only as IOwnership.
            AddChildren(
                GpOutput = new LedSwitchAssignerControlViewModel(),
                ownership = new GpioOutputOwnershipViewModel()
            );
        }

        public string Label
        {
            get { return label; }
        }

        [ScopeIndexSpecifierProperty]
        public int GpoNumber { get; set; }


        #region GPOState Control

        /// <summary>
        /// Binds as "PRIRORA.MixedFormatStageBox.GpioOutputParameterId.State", unlike the ownership-less
        /// "GpioOutputWithoutOwnershipParameterId.State".
        /// </summary>
        [AssignableGpioOutputControl("State")]
        public LedSwitchAssignerControlViewModel GpOutput { get; private set; }

        #endregion

        #region Ownership

        /// <summary>
        /// Registers the ownership model as a component named "Ownership". Its own controls bind
        /// under GpioOutputParameterId, like this output's state.
        /// </summary>
        [AssignableComponent("Ownership")]
        public IOwnership Ownership { get { return ownership; } }
        #endregion
    }

    /// <summary>
    /// Shares the "Output." prefix and IGpoVm with GpioOutputViewModel, but does not implement
    /// IOwnable. GpioViewModel.HasOwnership relies on that difference.
    /// </summary>
    [ScopeNamePrefix("Output.")]
    public class GpioOutputWithoutOwnershipViewModel : ContainerViewModel, IGpoVm, IHasLabel
    {
        private readonly string label;

        public GpioOutputWithoutOwnershipViewModel(string label)
        {
            this.label = label;
            AddChildren(GpOutput = new LedSwitchAssignerControlViewModel());
        }

        public string Label
        {
            get { return label; }
        }

        [ScopeIndexSpecifierProperty]
        public int GpoNumber { get; set; }

        #region GPO

        /// <summary>
        /// Binds as "PRIRORA.MixedFormatStageBox.GpioOutputWithoutOwnershipParameterId.State".
        /// </summary>
        [AssignableGpioOutputWithoutOwnershipControl("State")]
        public LedSwitchAssignerControlViewModel GpOutput { get; private set; }
        #endregion
    }
}
