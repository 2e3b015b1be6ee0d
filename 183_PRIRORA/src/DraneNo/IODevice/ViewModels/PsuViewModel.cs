using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UIFramework.Properties;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    /// <summary>
    /// Provides a view model for a Power Supply Unit (Psu)
    /// </summary>
    [ScopeNamePrefix("PSU.")]
    public sealed class PsuViewModel : ContainerViewModel
    {
        #region Private Fields

        /// <summary>
        /// The number of the PSU.
        /// </summary>
        private int number;

        /// <summary>
        /// The view model for PSU status.
        /// </summary>
        private LedAssignerControlViewModel status;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PsuViewModel"/> class.
        /// </summary>
        public PsuViewModel()
        {
            // Status is assigned inside the call so the property is set before it is registered as
            // a child; the LED is tagged as a power supply status control.
            AddChildren(Status = new LedAssignerControlViewModel{Metadata = {ControlType = VisualControlType.PsuStatus}});
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the number of PSU.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int Number
        {
            get
            {
                return number;
            }

            // No change notification is raised, so Number should be set before binding, since it
            // selects which PSU this instance maps to under the "PSU." prefix.
            set
            {
                number = value;
            }
        }

        /// <summary>
        /// Gets PSU status.
        /// </summary>
        [AssignableControl("Status", "Tempest.Psu.Status")]
        public LedAssignerControlViewModel Status
        {
            get
            {
                return status;
            }

            // Private because the child is created once and registered in the constructor;
            // replacing it would leave the original child registered.
            private set
            {
                status = value;
            }
        }

        #endregion
    }
}
