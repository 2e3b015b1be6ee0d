/*
 * Shows ownership state on an output-only assigner function arranged as master and slaves. A slave
 * mirrors one LocalOwnershipStateGenericFunction: it follows its controller's output-enabled flag
 * and displays the function's current value. Each such change makes every grouping master
 * recompute. A master combines the last displayed states of its output-enabled slaves into one
 * state, shows it and stores it in its own LastDisplayedState. The constructor needs a master or
 * slave regularity and throws ArgumentException otherwise.
 */
using System;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.IONet.GenericControl;
using PRIRORA.IONet.GenericControl.Grouping;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.PriroraVendor.Ownership;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
  /// <summary>
  /// Provide logic and inforce state based on the state changes accross multiple objects
  /// </summary>
  public class LocalOwnershipActionAssignerFunction : OutputOnlyAssignerFunction, IMasterSlaveGroupingComponent
  {
    #region Constructors

    private static readonly string[] Legends = { "LOwA", "Local Own Act", "Local Ownership Action" };

    public LocalOwnershipActionAssignerFunction(FunctionId functionId, LocalOwnershipStateParameterController localOwnershipStateParameterController)
      : base(functionId, DisplayAs.Numeric, null)
    {
      ReplaceLegends(Legends);

      if (IsMaster)
      {
        InitialiseMaster();
        return;
      }

      if (IsSlave)
      {
        InitialiseSlave(localOwnershipStateParameterController);
        return;
      }

      throw new ArgumentException("FunctionId");
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Holds the state a slave last displayed, which masters read through SlaveStates; it becomes
    /// NotOwned when a slave's output is disabled.
    /// </summary>
    private OwnershipState lastDisplayedState;
    private OwnershipState LastDisplayedState
    {
      get { return lastDisplayedState; }
      set { lastDisplayedState = value; }
    }

    private IProvidesMasterSlaveGrouping masterSlaveGroupingProvider;

    private bool IsOutputEnabled => OutputValid == OutputValidity.AcceptingOutput;

    #endregion Properties

    #region Methods

    /// <summary>
    /// Returns false without further work when the base refuses the change. For a slave, masters
    /// are told only when the enabled flag actually flips, such as accepting to rejecting, not on a
    /// repeat of the same validity.
    /// </summary>
    public sealed override bool SetOutputValidity(OutputValidity validity, bool prepareAgain = true)
    {
      var oldState = IsOutputEnabled;
      if (! base.SetOutputValidity(validity, prepareAgain)) return false;

      if (IsSlave)
      {
        var newState = IsOutputEnabled;
        // A disabled slave falls back to NotOwned so a later re-enable does not show an
        // old state.
        if (!newState)
        {
          // We know we're shutting down output of this function, clear out the displayed/requested value.
          LastDisplayedState = OwnershipState.NotOwned;
        }

        if (newState != oldState)
        {
          // update the master display
          UpdateMasters();
        }
      }      
      return true;
    }

    IProvidesMasterSlaveGrouping IMasterSlaveGroupingComponent.MasterSlaveGroupingProvider
    {
      get { return masterSlaveGroupingProvider; }
      set { masterSlaveGroupingProvider = value; }
    }

    private AssignerRegularity Regularity => Id.Regularity;
    private bool IsMaster => AssignerRegularityHelper.IsMasterRegularity(Regularity);

    private void InitialiseMaster()
    {
      // A master starts out accepting output, and the slave-only branch of SetOutputValidity
      // leaves it alone.
      SetOutputValidity(OutputValidity.AcceptingOutput);
    }

    /// <summary>
    /// Disabled slaves are left out, so they never sway the master's computed state.
    /// </summary>
    private OwnershipState[] SlaveStates => this.GetSlaves().Where(slave => slave.IsOutputEnabled).Select(slave => slave.LastDisplayedState).ToArray();

    private void UpdateMasterDisplay()
    {
      // Display what we've computed
      var ownership = ComputeMasterState();
      LastDisplayedState = ownership;
      SendToDisplays(new EnumValueEventArgs<OwnershipState>(ownership));
    }

    /// <summary>
    /// No slaves gives NotOwned; all Mine gives Mine; any
    /// OwnedByOther wins next; any other mix reads Error. For example Mine
    /// and NotOwned give Error.
    /// </summary>
    private OwnershipState ComputeMasterState()
    {
      var values = SlaveStates;
      if (values.Length == 0) return OwnershipState.NotOwned;

      // If every enabled slave reads NotOwned, neither test matches and the result is Error rather
      // than NotOwned. Mine together with OwnedByOther gives OwnedByOther.
      if (values.All(state => state == OwnershipState.Mine)) return OwnershipState.Mine;
      if (values.Any(state => state == OwnershipState.OwnedByOther)) return OwnershipState.OwnedByOther;
      return OwnershipState.Error;
    }

    private bool IsSlave => AssignerRegularityHelper.IsSlaveRegularity(Regularity);

    private void InitialiseSlave(LocalOwnershipStateParameterController controller)
    {
      // Output validity is set before the first DisplayState call because masters count only
      // enabled slaves. This way an enabled slave is already included when DisplayState makes them
      // recompute.
      controller.OutputEnabledChanged += OnOutputEnabledChanged;
      var localFunction = (LocalOwnershipStateGenericFunction) controller.GenericFunction;
      localFunction.ValueChanged += OnLocalValueChanged;
      // Update output validity
      SetOutputEnabled(controller.OutputEnabled);
      // Display the local value.
      DisplayState(localFunction.CurrentEnumValue);
    }

    private void DisplayState(OwnershipState state)
    {
      LastDisplayedState = state;
      SendToDisplays(new EnumValueEventArgs<OwnershipState>(state));
      // update the master display
      UpdateMasters();
    }

    private void UpdateMasters()
    {
      foreach (var master in this.GetMasters()) master.UpdateMasterDisplay();
    }

    private void SetOutputEnabled(bool enabled)
    {
      SetOutputValidity(enabled ? OutputValidity.AcceptingOutput : OutputValidity.RejectingOutput);
    }

    private void OnOutputEnabledChanged(object sender, EventArgs e)
    {
      // Copies the controller's new OutputEnabled into this slave's output validity.
      if (IsSlave) SetOutputEnabled(((LocalOwnershipStateParameterController) sender).OutputEnabled);
    }

    private void OnLocalValueChanged(object sender, EventArgs e)
    {
      if (IsSlave) DisplayState(((LocalOwnershipStateGenericFunction) sender).CurrentEnumValue);
    }

    #endregion Methods
  }
}
