using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UIFramework.Properties;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    /// <summary>
    /// Provides a view model for a Tempest Fan device.
    /// </summary>
    [ScopeNamePrefix("Fan.")]
    public sealed class FanViewModel : ContainerViewModel
    {
        #region Private Fields

        /// <summary>
        /// The number of the Fan.
        /// </summary>
        private int number;

        /// <summary>
        /// The Led device view model for Fan status.
        /// </summary>
        private LedAssignerControlViewModel status;

        /// <summary>
        /// The AssignerControlViewModel for Fan speed.
        /// </summary>
        private RealAsIntAssignerControlViewModel speed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FanViewModel"/> class.
        /// </summary>
        public FanViewModel()
        {
            // Status is assigned inside the call so the property is set before the child is
            // registered; the LED is tagged as a fan status control so it renders as one.
            AddChildren(Status = new LedAssignerControlViewModel {Metadata = {ControlType = VisualControlType.FanStatus}}, 
                        Speed = new RealAsIntAssignerControlViewModel());
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the number of Fan.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int Number
        {
            // Number carries the scope index attribute, so it selects which fan this instance
            // binds to under the "Fan." prefix.
            get
            {
                return number;
            }

            // No change notification is raised, so Number is expected to be set before the view
            // model is bound.
            set
            {
                number = value;
            }
        }

        /// <summary>
        /// Gets Led device view model for Fan status.
        /// </summary>
        [AssignableControl("Status", "Tempest.Fan.Status")]
        public LedAssignerControlViewModel Status
        {
            get
            {
                return status;
            }

            // The setter is private because the child is created once in the constructor and
            // registered with AddChildren; replacing it later would leave the old child
            // registered.
            private set
            {
                status = value;
            }
        }

        /// <summary>
        /// Gets AssignerControlViewModel for Fan speed.
        /// </summary>
        [AssignableControl("Speed", "Tempest.Fan.SpeedRpm")]
        public RealAsIntAssignerControlViewModel Speed
        {
            get
            {
                return speed;
            }

            private set
            {
                speed = value;
            }
        }

        #endregion
    }
}
