/*
 * Builds the assigner control and function groups for a DAW popout and keeps each DAW's popout
 * pointed at the functions of its current first port. Each DAW regular gets a control group of two
 * query controls with a nested port control group of 40 controls. Each DAW also gets a function
 * group with two query functions and a slot named by portSwapName, which starts out holding a
 * 40-entry placeholder; each port regular gets a 40-function group. A FirstPort watcher per DAW,
 * set up in the constructor, swaps the matching port group into that slot whenever the DAW's first
 * port changes.
 */
using System.Linq;

using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
  public class DawControlGroups : GroupBuilder
  {
    /// <summary>
    /// The two public names form the ids of the per-DAW groups; the private names identify the
    /// nested port groups and the swap slot inside each DAW function group.
    /// </summary>
    public const string DawPopoutControlGroupName = "DawPopoutControls";
    public const string DawPopoutFunctionGroupName = "DawPopoutFunctions";
    private const string portSwapName = "PortSwap";
    private const string dawPopoutPortControlGroupName = "DawPopoutControls.Port";
    private const string dawPopoutPortFunctionGroupName = "DawPopoutPortFunctions";

    /// <summary>
    /// Placeholder put into the swap slot at build time and used by SwapInPort when the first port
    /// is null; it holds the group made on the last loop iteration in BuildDawPopoutFunctionGroups.
    /// </summary>
    private FunctionGroup noPortFunctionGroup;

    /// <summary>
    /// One FirstPort watcher per DAW regular, so each DAW follows its own first port.
    /// </summary>
    public DawControlGroups()
    {
      // Runs in the constructor, so watchers are wired before any build method runs; a swap that
      // fires before function groups exist finds nothing and takes the assert path in SwapInPort.
      foreach (int index in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Daw))
      {
        AssignFirstPortControl(index);
      }
    }

    protected override void BuildControlGroups()
    {
      BuildDawPopoutControlGroups();
    }

    protected override void BuildFunctionGroups()
    {
      BuildDawPopoutFunctionGroups();
    }

    private void SwapInPort(int daw, int? port)
    {
      var dawGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(new FunctionGroupId(DawPopoutFunctionGroupName, AssignerRegularity.Daw, daw, 0));
      // A port value of 3 looks up the DawPopoutPortFunctions group for Port regular 3, while a
      // null port selects the placeholder group instead.
      var portGroup = port.HasValue ? Singleton<GroupManager>.Instance.FindFunctionGroup(new FunctionGroupId(dawPopoutPortFunctionGroupName, AssignerRegularity.Port, port.Value, 0)) : noPortFunctionGroup;
      // If a lookup fails, or the placeholder has not been built yet, the slot is left unchanged
      // and only an assert is raised.
      if (dawGroup == null || portGroup == null)
      {
        PriroraAssert.Assert(false, $"DawControlGroups.SwapInPort failed to find group(s) for daw {daw}, port {port}");
        return;
      }

      // Replaces whatever currently fills the slot that BuildDawPopoutFunctionGroups registered
      // under portSwapName.
      dawGroup.Swap(portSwapName, portGroup);
    }

    private void AssignFirstPortControl(int daw)
    {
      // The control is created at Hotspot regularity but assigned below to the FirstPort function
      // at Daw regularity for the same index.
      var firstPortControl = new AutoEventAssignerControl("DawControlGroups.FirstPort", AssignerRegularity.Hotspot, daw);
      // The local function captures daw, so each watcher's handler swaps only its own DAW's slot.
      void Resolve(object o, ValueEventArgs e) => OnFirstPortDisplayChanged(e, daw);
      // Subscribing before AssignByName means any DisplayChanged raised during assignment also
      // reaches the handler.
      firstPortControl.DisplayChanged += Resolve;
      AssignerLib.Assigner.TheAssigner.AssignByName(firstPortControl, "FirstPort", AssignerRegularity.Daw, daw, 0, AssignerFunctionLocation.FrontPanel);
    }

    private void OnFirstPortDisplayChanged(ValueEventArgs e, int daw)
    {
      // Events carrying any other argument type are ignored and cause no swap.
      if (!(e is NullableIntValueEventArgs valueEventArgs))
      {
        return;
      }

      int? nullableIntValue = valueEventArgs.NullableIntValue;
      SwapInPort(daw, nullableIntValue);
    }

    private void BuildDawPopoutControlGroups()
    {
      foreach (var specifier in GetControlGroupSpecifiers(AssignerRegularity.Daw))
      {
        var controlGroup = new ControlGroup(specifier.ToControlGroupId(DawPopoutControlGroupName), AssignerControlLocation.FrontPanel);
        controlGroup.AddControl("Daw.QueryAuto").AddControl("Daw.QueryRec");
        // The port control group lives inside the DAW control group and takes its id from the same
        // specifier with the port group name.
        var portControlGroup = new ControlGroup(specifier.ToControlGroupId(dawPopoutPortControlGroupName), AssignerControlLocation.FrontPanel);
        controlGroup.AddControlGroup(portControlGroup);
        // These 40 controls appear in the same order as the 40 port functions built below, the
        // same count passed to GetNoFunctionGroup.
        portControlGroup.AddControl("Daw.Pan").AddControl("Daw.SendA").AddControl("Daw.SendB").AddControl("Daw.SendC").AddControl("Daw.SendD").AddControl("Daw.SendE").AddControl("Daw.Mute").AddControl("Daw.AutoOff")
          .AddControl("Daw.AutoRead")
          .AddControl("Daw.AutoWrite")
          .AddControl("Daw.AutoLatch")
          .AddControl("Daw.AutoTouch")
          .AddControl("Daw.AutoTrim")
          .AddControl("Daw.Play")
          .AddControl("Daw.Stop")
          .AddControl("Daw.Rec")
          .AddControl("Daw.Rw").AddControl("Daw.Fw").AddControl("Daw.Rtz").AddControl("Daw.Loop").AddControl("Daw.EdShift").AddControl("Daw.EdOption").AddControl("Daw.EdAlt").AddControl("Daw.EdControl").AddControl("Daw.EdUndo").AddControl("Daw.ChanDown").AddControl("Daw.ChanUp").AddControl("Daw.BankDown").AddControl("Daw.BankUp").AddControl("Daw.Flip")
          .AddControl("Daw.AutoSuspend")
          .AddControl("Daw.Default")
          .AddControl("Daw.GroupSuspend")
          .AddControl("Daw.AllRecord")
          .AddControl("Daw.ToStart")
          .AddControl("Daw.ToEnd")
          .AddControl("Daw.Fill")
          .AddControl("Daw.Prev")
          .AddControl("Daw.Next")
          .AddControl("Daw.GotoMarker1");
      }
    }

    private void BuildDawPopoutFunctionGroups()
    {
      // Query functions sit at the Daw location, while the swappable port functions use
      // FrontPanel.
      var dawLocation = AssignerFunctionLocation.Daw;
      foreach (var functionGroupSpecifier in GetFunctionGroupSpecifiers(AssignerRegularity.Daw))
      {
        var functionGroup = new FunctionGroup(functionGroupSpecifier.ToFunctionGroupId(DawPopoutFunctionGroupName));
        functionGroup.AddFunction("DawQueryAction.Auto", null, null, null, dawLocation).AddFunction("DawQueryAction.Rec", null, null, null, dawLocation);
        // A fresh 40-entry placeholder is made for each DAW and fills its swap slot until the
        // first FirstPort value arrives.
        noPortFunctionGroup = GetNoFunctionGroup(40);
        functionGroup.AddFunctionGroup(noPortFunctionGroup, portSwapName);
      }

      var location = AssignerFunctionLocation.FrontPanel;
      // One function group per port regular; SwapInPort later finds these by name, Port regularity
      // and port index.
      foreach (var functionGroupSpecifier in GetFunctionGroupSpecifiers(AssignerRegularity.Port))
      {
        var functionGroup = new FunctionGroup(functionGroupSpecifier.ToFunctionGroupId(dawPopoutPortFunctionGroupName));
        functionGroup.AddFunction("Pan", null, null, null, location).AddFunction("SendA", null, null, null, location).AddFunction("SendB", null, null, null, location).AddFunction("SendC", null, null, null, location).AddFunction("SendD", null, null, null, location).AddFunction("SendE", null, null, null, location).AddFunction("Mute", null, null, null, location).AddFunction("HoldLatch.AutoOff", null, null, null, location).AddFunction("HoldLatch.AutoRead", null, null, null, location).AddFunction("HoldLatch.AutoWrite", null, null, null, location).AddFunction("HoldLatch.AutoLatch", null, null, null, location).AddFunction("HoldLatch.AutoTouch", null, null, null, location).AddFunction("HoldLatch.AutoTrim", null, null, null, location).AddFunction("Play", null, null, null, location).AddFunction("Stop", null, null, null, location).AddFunction("Rec", null, null, null, location).AddFunction("Rw", null, null, null, location).AddFunction("Fw", null, null, null, location).AddFunction("Rtz", null, null, null, location).AddFunction("Loop", null, null, null, location).AddFunction("Latch.EdShift", null, null, null, location).AddFunction("Latch.EdOption", null, null, null, location).AddFunction("Latch.EdAlt", null, null, null, location).AddFunction("Latch.EdControl", null, null, null, location).AddFunction("EdUndo", null, null, null, location).AddFunction("ChanDown", null, null, null, location).AddFunction("ChanUp", null, null, null, location).AddFunction("BankDown", null, null, null, location).AddFunction("BankUp", null, null, null, location).AddFunction("Flip", null, null, null, location).AddFunction("AutoSuspend", null, null, null, location).AddFunction("Latch.Default", null, null, null, location).AddFunction("GroupSuspend", null, null, null, location).AddFunction("AllRecord", null, null, null, location).AddFunction("ToStart", null, null, null, location).AddFunction("ToEnd", null, null, null, location).AddFunction("Fill", null, null, null, location).AddFunction("Prev", null, null, null, location).AddFunction("Next", null, null, null, location).AddFunction("GotoMarker1", null, null, null, location);
      }
    }
  }
}
