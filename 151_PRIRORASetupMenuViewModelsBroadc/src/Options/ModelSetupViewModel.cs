namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    using PRIRORA.UIFramework.Assigner;

    /// <summary>
    /// The options page's console model group. One instance serves the process; OptionsViewModel takes it through
    /// Instance and holds it as a child.
    /// </summary>
    public sealed class ModelSetupViewModel : ContainerViewModel
    {
        private ModelSetupViewModel()
        {
        }

        public static ModelSetupViewModel Instance { get; } = new ModelSetupViewModel();
    }
}
