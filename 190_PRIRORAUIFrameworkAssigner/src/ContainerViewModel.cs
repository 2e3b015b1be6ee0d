namespace PRIRORA.UIFramework.Assigner
{
    using System.Linq;

    /// <summary>
    /// Container for other view models.
    /// </summary>
    public class ContainerViewModel : ViewModel
    {
        /// <summary>
        /// Initialises a new instance of the ContainerViewModel class.
        /// </summary>
        public ContainerViewModel()
        {
        }

        /// <summary>
        /// Automatically checks loadable children and loads them with the controlNames appropriate to their types and names.
        /// </summary>
        /// <param name="scope">The scope.</param>
        protected void LoadAllScopedChildren(AssignerScope scope)
        {
            // Only children that implement ILoadsInAssignerScope are loaded; any others are
            // skipped.
            scope.Load(this.Children.OfType<ILoadsInAssignerScope>());
        }

        /// <summary>
        /// Unloads all child view models that are assigner controls.
        /// </summary>
        public void UnloadAllAssignerChildren()
        {
            // Nested containers are unloaded first, then this container's own builders are
            // destroyed, which covers the whole tree.
            foreach (var containerViewModel in this.Children.OfType<ContainerViewModel>())
            {
                containerViewModel.UnloadAllAssignerChildren();
            }

            foreach (var assignerControlViewModel in this.Children.OfType<IBuildsAssignerControl>())
            {
                assignerControlViewModel.DestroyAssignerControl();
            }
        }
    }
}
