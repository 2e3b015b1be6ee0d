namespace PRIRORA.UIFramework.Assigner
{
    using System.Collections.ObjectModel;
    using PRIRORA.AssignerLib;

    /// <summary>
    /// A class representing a container for a switch assigners that will fit into a
    /// monitor format editor model, and model a layout in the GUI.
    /// </summary>
    public class MonitorFormatComponentSwitchesViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// number of positioned switches.
        /// </summary>
        private readonly int numSwitches;

        /// <summary>
        /// Read only collection of all positioned switch childrens.
        /// </summary>
        private readonly ReadOnlyObservableCollection<PositionedSwitchViewModel> switches;

        /// <summary>
        /// prefix of the control.
        /// </summary>
        private readonly string ctrlPrefix;

        /// <summary>
        /// Observable collection containing all positioned switch childrens.
        /// </summary>
        private readonly ObservableCollection<PositionedSwitchViewModel> switchesCollection = new ObservableCollection<PositionedSwitchViewModel>();

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorFormatComponentSwitchesViewModel" /> class.
        /// Constructor defining parameters.
        /// </summary>
        /// <param name="ctrlPrefix">The prefix for the assigner control.</param>
        /// <param name="numSwitches">The number of widgets contained within this container.</param>
        public MonitorFormatComponentSwitchesViewModel(string ctrlPrefix, int numSwitches)
        {
            this.ctrlPrefix = ctrlPrefix;

            this.numSwitches = numSwitches;

            // The switch count is fixed here; the collection never grows or shrinks afterwards, so
            // indexes stay between 0 and numSwitches - 1.
            for (int i = 0; i < this.numSwitches; i++)
            {
                this.switchesCollection.Add(new PositionedSwitchViewModel());
            }

            // Children are initialised at the container level.
            this.AddChildren(this.switchesCollection);
            // The read-only wrapper tracks the same list, so bindings see later position changes
            // but callers cannot add or remove switches.
            this.switches = new ReadOnlyObservableCollection<PositionedSwitchViewModel>(this.switchesCollection);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorFormatComponentSwitchesViewModel" /> class.
        /// Empty Constructor.
        /// </summary>
        public MonitorFormatComponentSwitchesViewModel()
            : this("", 0)
        {
        }

        /// <summary>
        /// Gets the Read Only Collection of positioned switched childrens.
        /// </summary>
        public ReadOnlyObservableCollection<PositionedSwitchViewModel> Switches
        {
            get
            {
                return this.switches;
            }
        }

        /// <summary>
        /// Sets Xy position for a specific switch position in the list.
        /// </summary>
        /// <param name="switchIndex">Switch index.</param>
        /// <param name="xPos">The x position for the switch within the container.</param>
        /// <param name="yPos">The y position for the switch within the container.</param>
        public void SetXyPos(int switchIndex, double xPos, double yPos)
        {
            // No range check: an index outside 0 to numSwitches - 1 throws from the collection.
            this.switchesCollection[switchIndex].XPosition = xPos;
            this.switchesCollection[switchIndex].YPosition = yPos;
        }

        #region ILoadsInAssignerScope

        /// <summary>
        /// Loads in a container control.
        /// </summary>
        /// <param name="assignerScope">the assigner scope.</param>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // The parameterless constructor passes an empty prefix and zero switches, so this loop
            // then builds nothing.
            AssignerScope switchScope = assignerScope.Extend(this.ctrlPrefix);

            // use the extend mechanism to build the right address for the assigner controllers.
            for (var i = 0; i < this.numSwitches; i++)
            {
                // Names are Switch0, Switch1 and so on, taken from the list index; reordering the
                // list would change which address each switch gets.
                switchScope.BuildAssignerControl(this.switchesCollection[i].Switch, $"Switch{i}");
            }
        }

        #endregion ILoadsInAssignerScope
    }
}
