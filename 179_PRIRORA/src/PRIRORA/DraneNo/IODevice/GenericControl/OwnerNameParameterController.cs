/*
 * Controls an owner name parameter and refuses the master-slave grouping master-function-update
 * input mode, leaving every other mode to the base.
 */
using PRIRORA.IONet.GenericControl;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
  using GenericFunctionLib;

  /// <summary>
  /// Control the owner name parameter.
  /// </summary>
  public class OwnerNameParameterController : ParameterController<string>
  {
    public OwnerNameParameterController(OwnerNameGenericFunction function) : base(function) { }

    #region Methods

    protected override bool MayEnterInputProcessingMode(InputProcessingMode inputProcessingMode)
    {
      // Returning false here blocks that mode before the base is asked.
      if (inputProcessingMode == InputProcessingMode.MasterSlaveGroupingMasterFunctionUpdate) return false;
      return base.MayEnterInputProcessingMode(inputProcessingMode);
    }

    #endregion Methods
  }
}
