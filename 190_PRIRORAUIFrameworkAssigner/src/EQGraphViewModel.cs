namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using NetworkTypes;

    /// <summary>
    /// EQ Graph View Model.
    /// </summary>
    /// <seealso cref="PRIRORA.UIFramework.Assigner.AssignerControlViewModel" />
    public class EQGraphViewModel
        : AssignerControlViewModel
    {
        private EQGraphValueEventArgs eqGraphParams;

        private EventHandler eqGraphParamsChanged;

        /// <summary>
        /// The default of three points is only a starting value; it is not read anywhere else in
        /// this class.
        /// </summary>
        private int plotPoints = 3;

        /// <summary>
        /// Initializes a new instance of the <see cref="EQGraphViewModel" /> class.
        /// </summary>
        public EQGraphViewModel()
        {
        }

        /// <summary>
        /// Gets the EQ graph parameters.
        /// </summary>
        /// <value>
        /// The EQ graph parameters.
        /// </value>
        public EQGraphValueEventArgs EQGraphParams
        {
            get => this.eqGraphParams;
            private set
            {
                // Equals also handles null, so going from null to null raises no notification.
                if (Equals(value, this.eqGraphParams))
                {
                    return;
                }

                this.eqGraphParams = value;
                this.OnPropertyChanged(nameof(this.EQGraphParams));

                this.OnEQGraphParamsChanged();
            }
        }

        /// <summary>
        /// Occurs when the EQ graph parameters change.
        /// </summary>
        public event EventHandler EQGraphParamsChanged
        {
            add => this.eqGraphParamsChanged += value;

            remove => this.eqGraphParamsChanged -= value;
        }

        /// <summary>
        /// Invoked when the EQ graph parameters changes.
        /// </summary>
        protected virtual void OnEQGraphParamsChanged()
        {
            var handler = this.eqGraphParamsChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the Plot Points for the EQ Graph.
        /// </summary>
        /// <value>
        /// The Plot Points.
        /// </value>
        public int PlotPoints
        {
            get => this.plotPoints;
            set
            {
                if (value == this.plotPoints)
                {
                    return;
                }

                this.plotPoints = value;
                this.OnPropertyChanged(nameof(this.PlotPoints));
            }
        }

        /// <summary>
        /// Handles the display of the event args.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void HandleDisplay(ValueEventArgs e)
        {
            // Any display event that is not an EQGraphValueEventArgs becomes null, which clears
            // the curve and raises a change if one was shown.
            this.EQGraphParams = e as EQGraphValueEventArgs;
        }
    }
}
