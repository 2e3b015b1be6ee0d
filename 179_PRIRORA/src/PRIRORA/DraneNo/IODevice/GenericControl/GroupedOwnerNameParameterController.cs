/*
 * Shows an owner name on each function and lets a grouping master display a summary of its slaves'
 * names. Each function uses a NoGroupingMasterSlaveGenericGrouping. When a slave's hardware update
 * runs, it asks every grouping master to refresh. A master then collects the distinct text values
 * of its output-enabled slaves. It shows an empty string, the one shared name, or a question mark
 * when the names differ.
 */
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.GenericFunctionLib.GenericFunctionLib;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
  using PRIRORA.GenericFunctionLib;

  public class GroupedOwnerNameParameterController : OwnerNameParameterController
  {
    /// <summary>
    /// Initialise runs only after the base constructor has returned, so a master's display is
    /// filled once when the controller is created.
    /// </summary>
    public GroupedOwnerNameParameterController(FunctionId functionId) : base(new GroupedOwnerNameGenericFunction(functionId))
    {
      ((GroupedOwnerNameGenericFunction) GenericFunction).Initialise();
    }

    protected override bool AppliesParameterValuesViaGroupingMasterWhenMonoSlave => false;

    protected override bool AppliesValueToParameterUponAttachmentAsPrimaryStateRecaller => false;

    private sealed class GroupedOwnerNameGenericFunction : OwnerNameGenericFunction
    {
      private const string MixedValuesText = @"?";

      public GroupedOwnerNameGenericFunction(FunctionId functionId) : base(functionId,
        CreateGrouping)
      {
      }

      private static GenericGrouping CreateGrouping(GenericFunction function)
      {
        return new NoGroupingMasterSlaveGenericGrouping(function);
      }

      public void Initialise()
      {
        if (IsMaster) UpdateMasterDisplay();
      }

      private GroupedOwnerNameParameterController Controller =>
        ((IParameterControllerFunction) this).ParameterController as GroupedOwnerNameParameterController;

      private AssignerRegularity Regularity => ((AssignableFunction) GenericAssignerFunction).Id.Regularity;

      protected override void UpdateHardware()
      {
        base.UpdateHardware();
        // The master recomputes only when asked, so the slave calls it here after its own hardware
        // update.
        if (IsSlave) UpdateMasters();
      }

      private bool IsMaster => AssignerRegularityHelper.IsMasterRegularity(Regularity);

      private void UpdateMasterDisplay()
      {
        var text = GetSlavesOwnerName();
        ((AssignableFunction) GenericAssignerFunction).SendToDisplays(new TextValueEventArgs(text));
      }

      private string GetSlavesOwnerName()
      {
        bool hasSlaves;
        var functions = ((ParameterController) Controller).GetSlaveParameterControllerFunctions(out hasSlaves);
        // A master with no slaves shows an empty string.
        if (!hasSlaves) return string.Empty;
        // Disabled slaves and slaves with no current text are skipped, and Distinct folds repeats,
        // so slaves holding A, A and B give two names.
        var names = functions.Cast<GroupedOwnerNameGenericFunction>().Where(function => ((ParameterController) function.Controller).OutputEnabled)
          .Select(function => function.CurrentTextValue).WhereNotNull().Select(value => value.TxtValue)
          .Distinct().ToArray();
        // For example, names A and A leave one entry and the master shows A, while A and B show
        // the question mark.
        switch (((names != null) ? new int?(names.Length) : null) ?? 0)
        {
          case 0:
            return string.Empty;
          case 1:
            return names[0];
          default:
            return MixedValuesText;
        }
      }

      private bool IsSlave => AssignerRegularityHelper.IsSlaveRegularity(Regularity);

      private void UpdateMasters()
      {
        ((ParameterController) Controller).ForAllGroupingMasterFunctions(function => { ((GroupedOwnerNameGenericFunction) function).UpdateMasterDisplay(); });
      }
    }
  }
}
