namespace PRIRORA.UIFramework.Assigner
{
    using System.Collections.Generic;

    /// <summary>
    /// A container with one RealAssignerControlViewModel and one ValueDisplayStringViewModel.
    /// </summary>
    public sealed class DisplayStringAndRealValueViewModel
        : ContainerViewModel
    {
        private readonly RealAssignerControlViewModel value = new RealAssignerControlViewModel();

        private readonly ValueDisplayStringViewModel displayString = new ValueDisplayStringViewModel();

        /// <summary>
        /// Initialises a new instance of the DisplayStringAndRealValueViewModel class.
        /// </summary>
        public DisplayStringAndRealValueViewModel()
        {
            // Both children are registered so container-wide operations such as
            // UnloadAllAssignerChildren reach them.
            this.AddChildren(this.value);
            this.AddChildren(this.displayString);
        }

        /// <summary>
        /// Initialises a new instance that shows its value in the given format, such as ":mm:ss" for a time (151's
        /// hibernation times).
        /// </summary>
        public DisplayStringAndRealValueViewModel(string displayFormat)
            : this()
        {
            this.DisplayFormat = displayFormat;
        }

        /// <summary>The format the value is shown in; null when none was given.</summary>
        public string DisplayFormat { get; }

        /// <summary>
        /// Gets the real assigner control view model.
        /// </summary>
        /// <value>The real assigner control view model.</value>
        public RealAssignerControlViewModel Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// Gets the value display string.
        /// </summary>
        /// <value>The value display string.</value>
        public ValueDisplayStringViewModel DisplayString
        {
            get { return this.displayString; }
        }

        /// <summary>
        /// Loads in scope.
        /// </summary>
        /// <param name="assignerScope">The assigner scope.</param>
        /// <param name="valueControlName">Name of the value control.</param>
        /// <param name="displayStringControlName">Name of the display string control.</param>
        public void LoadInScope(AssignerScope assignerScope, string valueControlName, string displayStringControlName)
        {
            // The dictionary is keyed by the two child controls, so each is built exactly once
            // under its own name within the given scope.
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                {
                    { this.Value, valueControlName },
                    { this.DisplayString, displayStringControlName },
                });
        }
    }
}
