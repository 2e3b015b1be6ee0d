using System;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IONet.GenericControl;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using DraneNo.IODevice.GenericControl;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
  using PRIRORA.IONet.GenericControl.Grouping;

  /// <summary>
  /// Manage the ownership state as defined by the device.
  /// </summary>
  public class LocalOwnershipStateGenericFunction : EnumParameterControlBoolGenericFunction<OwnershipState>
  {
    private const OwnershipState DefaultState = OwnershipState.NotOwned;

    public LocalOwnershipStateGenericFunction(
      FunctionId functionId, 
      AutoSection autoSection,
      Func<BoolGenericFunction, GenericStorage> buildStorage = null,
      Func<BoolGenericFunction, GenericGrouping> buildGrouping = null)
      : base(
      functionId,
      DefaultState.ToLegends(),
      autoSection,
      BoolToOwnershipStateConverter.Instance,
      DefaultState,
      buildStorage,
      buildGrouping)
    {
    }

    private IControlsParameter<OwnershipState> Controller
    {
      get { return (IControlsParameter<OwnershipState>)((IParameterControllerFunction)this).ParameterController; }
    }

    /// <summary>
    /// Falls back to NotOwned when no parameter is attached or it holds no value.
    /// </summary>
    public OwnershipState CurrentEnumValue
    {
      get
      {
        var parameter = ((IMapsToParameter)Controller).Parameter;
        if (parameter == null) return DefaultState;
        OwnershipState value;
        return ((Parameter<OwnershipState>)parameter).GetValue(out value) ? value : DefaultState;
      }
    }

    /// <summary>
    /// Refresh the legends and notify listeners of the new state.
    /// </summary>
    protected override void UpdateHardware()
    {
      // Legends and listeners are updated after the base has applied the value, so they see the
      // new state.
      base.UpdateHardware();
      UpdateLegends();
      OnValueChanged();
    }

    private void UpdateLegends()
    {
      ((AssignerFunction) GenericAssignerFunction).ReplaceLegends(CurrentEnumValue.ToLegends(), true);
    }

    /// <summary>
    /// Inform layers above that the ownership state has changed
    /// </summary>
    public event EventHandler ValueChanged;

    /// <summary>
    /// Raise the event that the ownership state has changed.
    /// </summary>
    protected virtual void OnValueChanged()
    {
      // The handler is read once so a concurrent unsubscribe cannot leave a null delegate between
      // check and call.
      Volatile.Read(ref ValueChanged)?.Invoke(this, EventArgs.Empty);
    }
  }
}
