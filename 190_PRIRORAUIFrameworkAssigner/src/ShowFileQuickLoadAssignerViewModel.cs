namespace PRIRORA.UIFramework.Assigner
{
    using System.Windows.Input;
    using NetworkTypes;

    /// <summary>
    /// View model for assigning a showfile to a quick load slot.
    /// </summary>
    public class ShowFileQuickLoadAssignerViewModel
        : ContainerViewModel
    {
        private string checkedShowfilePath;

        private int quickLoadSlotIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowFileQuickLoadAssignerViewModel" /> class.
        /// </summary>
        public ShowFileQuickLoadAssignerViewModel()
        {
            this.QuickLoadShowfileButtonControl = new LedSwitchAssignerControlViewModel();
            this.QuickLoadShowfileAssignmentControl = new StringAssignerControlViewModel();

            this.AddChildren(this.QuickLoadShowfileButtonControl);
            this.AddChildren(this.QuickLoadShowfileAssignmentControl);

            // The command ignores its parameter and always sends the current CheckedShowfilePath.
            this.AssignSelectedShowfileCommand = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = this.AssignSelectedShowfile,
            };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowFileQuickLoadAssignerViewModel" /> class.
        /// </summary>
        /// <param name="quickLoadSlotIndex">Index of the quick load slot.</param>
        public ShowFileQuickLoadAssignerViewModel(int quickLoadSlotIndex)
            : this()
        {
            // Setting the index here only stores it; the functions are bound in Load, so the slot
            // must be set before Load runs or the controls are assigned to slot 0.
            this.QuickLoadSlotIndex = quickLoadSlotIndex;
        }

        /// <summary>
        /// Gets the quick load showfile button control.
        /// </summary>
        public LedSwitchAssignerControlViewModel QuickLoadShowfileButtonControl { get; private set; }

        /// <summary>
        /// Gets the quick load showfile assignment control.
        /// </summary>
        public StringAssignerControlViewModel QuickLoadShowfileAssignmentControl { get; private set; }

        /// <summary>
        /// Gets or sets the path of the currently selected showfile.
        /// </summary>
        /// <value>
        /// The checked showfile path.
        /// </value>
        public string CheckedShowfilePath
        {
            get => this.checkedShowfilePath;

            set
            {
                if (this.checkedShowfilePath != value)
                {
                    this.checkedShowfilePath = value;
                    this.OnPropertyChanged(nameof(this.CheckedShowfilePath));
                }
            }
        }

        /// <summary>
        /// Gets or sets the quick load slot index.
        /// </summary>
        /// <value>
        /// The quick load slot index.
        /// </value>
        public int QuickLoadSlotIndex
        {
            get => this.quickLoadSlotIndex;

            set
            {
                if (this.quickLoadSlotIndex != value)
                {
                    this.quickLoadSlotIndex = value;
                    this.OnPropertyChanged(nameof(this.QuickLoadSlotIndex));
                }
            }
        }

        /// <summary>
        /// Gets the assign selected showfile command.
        /// </summary>
        /// <value>
        /// The assign selected showfile command.
        /// </value>
        public ICommand AssignSelectedShowfileCommand { get; private set; }

        /// <summary>
        /// Loads this instance.
        /// </summary>
        public override void Load()
        {
            base.Load();

            // Both controls are built outside any scope and bound directly to the console showfile
            // functions for this slot, using the index as it stands now; changing the index after
            // Load does not rebind them.
            this.QuickLoadShowfileButtonControl.BuildAutomaticControlAndAssign(
                new NetworkFunctionId("ShowfileQuickLoad", AssignerRegularity.Showfile, 0, this.quickLoadSlotIndex, AssignerFunctionLocation.Console));
            this.QuickLoadShowfileAssignmentControl.BuildAutomaticControlAndAssign(
                new NetworkFunctionId("ShowfileQuickLoadAssignment", AssignerRegularity.Showfile, 0, this.quickLoadSlotIndex, AssignerFunctionLocation.Console));
        }

        private void AssignSelectedShowfile(object parameter)
        {
            // Sends whatever path is currently checked, including null or an empty string if
            // nothing has been selected; no check is made here.
            this.QuickLoadShowfileAssignmentControl.Send(this.checkedShowfilePath);
        }
    }
}
