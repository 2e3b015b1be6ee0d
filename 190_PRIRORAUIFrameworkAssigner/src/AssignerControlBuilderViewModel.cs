/*
 * Base class for view models that own one AutoEventAssignerControl, created on demand from an
 * AssignerScope and released on request. BuildAssignerControl and DestroyAssignerControl each
 * return false when the control is already in the requested state, so repeated calls do nothing.
 * Subclasses react through three virtual hooks: one that runs after creation and two wired to the
 * control's DisplayChanged and PrepareChanged events.
 */
namespace PRIRORA.UIFramework.Assigner
{
    using System.Diagnostics;

    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;

    /// <summary>
    /// The assigner control builder view model.
    /// </summary>
    public class AssignerControlBuilderViewModel : StateApplierViewModel, IBuildsAssignerControl
    {
        /// <summary>
        /// Gets the trace for this class.
        /// </summary>
        protected static SeverityTraceSource Trace { get; } = new SeverityTraceSource(
            "AssignerControlVM",
            SourceLevels.Information,
            !UtilsLib.Platform.ProcessUtil.IsInDesignMode);

        /// <summary>
        /// Gets the event assigner control, or null if it has not been built.
        /// </summary>
        protected EventAssignerControl EventAssignerControl { get; private set; }

        public bool HasBuiltControl => this.EventAssignerControl != null;

        public AssignerControlBuilderViewModel()
        {
        }

        public bool BuildAssignerControl(AssignerScope scope, string controlName)
        {
            if (this.EventAssignerControl != null) return false;

            // The scope prefix is prepended to the name, so prefix "Ch1." and name "Graph" give
            // "Ch1.Graph".
            var nameWithPrefix = scope.NamePrefix + controlName;

            this.EventAssignerControl = new AutoEventAssignerControl(
                nameWithPrefix,
                scope.Regularity,
                scope.Regular,
                scope.Index);

            this.EventAssignerControl.DisplayChanged += this.AssignerControl_DisplayChanged;
            this.EventAssignerControl.PrepareChanged += this.AssignerControl_PrepareChanged;

            Trace.TraceEvent(TraceEventType.Verbose, 0, "Created control {0}", this.EventAssignerControl);

            // Runs after the property is set and the events are wired, so an override can use
            // EventAssignerControl straight away.
            this.HandleAssignerControlBuilt();

            return true;
        }

        public bool DestroyAssignerControl()
        {
            if (this.EventAssignerControl == null) return false;

            this.EventAssignerControl.PrepareForDestroy();
            // Clearing the reference makes HasBuiltControl false and lets a later
            // BuildAssignerControl call create a new control.
            this.EventAssignerControl = null;
            return true;
        }

        protected virtual void AssignerControl_PrepareChanged(object sender, PrepareEventArgs prepareEventArgs)
        {
        }

        protected virtual void AssignerControl_DisplayChanged(object sender, ValueEventArgs valueEventArgs)
        {
        }

        protected virtual void HandleAssignerControlBuilt()
        {
        }
    }
}
