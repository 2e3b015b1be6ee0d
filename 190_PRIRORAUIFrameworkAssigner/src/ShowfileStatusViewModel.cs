namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using NetworkTypes;

    /// <summary>
    /// View model for the showfile save status.
    /// </summary>
    public class ShowfileStatusViewModel
        : AssignerControlViewModel
    {
        private ProjectSaveStatusEventArgs currentStatus = new ProjectSaveStatusEventArgs();

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowfileStatusViewModel" /> class.
        /// </summary>
        public ShowfileStatusViewModel()
        {
        }

        /// <summary>
        /// Gets or sets the current save status.
        /// </summary>
        /// <value>
        /// The current save status.
        /// </value>
        public ProjectSaveStatusEventArgs CurrentSaveStatus
        {
            get => this.currentStatus;

            set
            {
                // Unlike the other properties, there is no equality check, so every display update
                // raises both PropertyChanged and StatusChanged even when the status is unchanged.
                this.currentStatus = value;
                this.OnPropertyChanged(nameof(this.CurrentSaveStatus));
                this.StatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when [status changed].
        /// </summary>
        public event EventHandler StatusChanged;

        /// <summary>
        /// Handles the display.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void HandleDisplay(ValueEventArgs e)
        {
            // Display events of other types are ignored, leaving the last status in place.
            if (e is ProjectSaveStatusEventArgs)
            {
                this.CurrentSaveStatus = e as ProjectSaveStatusEventArgs;
            }
        }
    }
}
