/*
 * Adds one LED switch and a chosen command to a numbered equalizer band. The constructor registers
 * the switch as a child and then builds the command. When the band is loaded into an assigner
 * scope, the base band loads first, then the switch is bound to its own control.
 */
namespace PRIRORA.Effects.ViewModels.EQ
{
    using System.Windows.Input;

    using AttachedCommandBehavior;

    using PRIRORA.UIFramework.Assigner;

    public class NodeBandViewModel : BandViewModel
    {
        #region Fields

        private readonly LedSwitchAssignerControlViewModel nodeIsActive;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Registers the switch as a child before the command is created, so the switch already
        /// exists whenever the command can run.
        /// </summary>
        public NodeBandViewModel(int number)
            : base(number)
        {
            base.AddChildren(new[] { this.nodeIsActive = new LedSwitchAssignerControlViewModel() });

            this.CreateCommands();
        }

        /// <summary>
        /// A band created without a number is band 1.
        /// </summary>
        public NodeBandViewModel()
            : this(1)
        {
        }

        #endregion

        public ICommand OnChosenCommand { get; private set; }

        private void CreateCommands()
        {
            // The command ignores its parameter and forwards to the parameterless OnChosen.
            this.OnChosenCommand = new SimpleCommand { ExecuteDelegate = this.OnChosen };
        }

        #region Public Properties

        public LedSwitchAssignerControlViewModel NodeIsActive
        {
            get
            {
                return this.nodeIsActive;
            }
        }

        #endregion
        #region Public Methods and Operators

        public override void LoadInScope(AssignerScope assignerScope)
        {
            base.LoadInScope(assignerScope);

            // The control name comes from the base helper given "BandIsNode", so each numbered
            // band gets its own node control.
            this.NodeIsActive.BuildAssignerControl(assignerScope, this.BuildAssignerControlNameSuffix("BandIsNode"));
        }

        #endregion

        private void OnChosen(object p)
        {
            this.OnChosen();
        }
    }
}
