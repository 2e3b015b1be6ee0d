/*
 * Handles a Call To Screen switch on each channel bay and steers one shared left/right output from
 * it. The constructor creates one switch function per channel bay, assigns the centre
 * follow-detail control, subscribes to the anchor channel view control and registers console
 * commands. A press calls back into SetDisplayForBay, which either shows the locked channel view
 * or calls the nearest screen, depending on the lock flag set by the anchor control's display
 * events. Both paths send On for a bay in the left screen group and Off otherwise, but only the
 * unlocked path records the bay for the status command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.UtilsLib;

namespace PRIRORA.Frontpanel.Broadcast
{
  public class CallToScreenManager
  {
    private static readonly SeverityTraceSource _logger= new SeverityTraceSource("CallToScreenManager");

    /// <summary>
    /// Holds one switch function per channel bay, keyed by bay number. The keys come from a single
    /// ascending range, so Add never meets a duplicate key.
    /// </summary>
    private readonly Dictionary<int, CallToScreenSwitchFunction> _extensions = new Dictionary<int, CallToScreenSwitchFunction>();

    /// <summary>
    /// Last bay called to the left screen while the view was unlocked. It stays null until such a
    /// press and is read only by the status command.
    /// </summary>
    private int? _leftScreenBayNumber;

    /// <summary>
    /// Right-screen counterpart, set when the pressed bay is not in the left screen group.
    /// </summary>
    private int? _rightScreenBayNumber;

    /// <summary>
    /// The centre control that the manager writes On (left) or Off (right) to.
    /// </summary>
    private CallToScreenLeftFunction _followConsoleConfigStoreAssigner;

    private void AnchorChannelViewCtrl_DisplayChanged(object sender, ValueEventArgs e)
    {
      _logger.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"AnchorChannelViewCtrl_DisplayChanged: Called with {e}");

      // Events that carry no LED status are ignored and leave the lock flag unchanged.
      if (!(e is LedValueEventArgs args))
      {
        return;
      }

      // Any LED state other than On counts as locked, so On from the anchor control means the view
      // is unlocked.
      _channelViewLocked = args.LedStatus != LedStatus.On;
    }

     /// <summary>
     /// This is false until the first LED event arrives, so presses start in nearest-screen mode.
     /// </summary>
     private bool _channelViewLocked;

    public CallToScreenManager()
    {
      CreateCallToScreenFunctions();

      AssignFollowDetailScreenControl();

      // The control object is not kept in a field; only this event subscription links it to the
      // manager.
      new AutoEventAssignerControl("CallToScreenAnchorChannelViewCtrl", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex).DisplayChanged += AnchorChannelViewCtrl_DisplayChanged;

      RegisterCommands();
    }

    private void AssignFollowDetailScreenControl()
    {
      _followConsoleConfigStoreAssigner = new CallToScreenLeftFunction();

      AssignerLib.Assigner.TheAssigner.AssignByName("ConsoleHardwareConfigStoreFollowDetailScreenCtrl", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, AssignerControlLocation.Centre, _followConsoleConfigStoreAssigner);
    }

    private void CreateCallToScreenFunctions()
    {
      // The bounds are inclusive: with a channel range of 1 to 4, this creates switches for bays
      // 1, 2, 3 and 4.
      for (var bayNumber = AssignerRegularityHelper.Min(AssignerRegularity.Channel);
           bayNumber <= AssignerRegularityHelper.Max(AssignerRegularity.Channel);
           bayNumber++)
      {
        _extensions.Add(bayNumber, new CallToScreenSwitchFunction(bayNumber, this));
      }
    }

    private void SetDisplayForBay(int bayNumber)
    {
      _logger.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "CallToScreen: Called with bay {0}", bayNumber);

      // Example: a press on bay 5 while locked only moves the shared output, and
      // _leftScreenBayNumber and _rightScreenBayNumber keep their old values.
      if (_channelViewLocked)
      {
        ShowLockedChannelView(bayNumber);
      }
      else
      {
        CallToNearestScreen(bayNumber);
      }
    }

    private void ShowLockedChannelView(int bayNumber)
    {
      if (ConsoleHardwareConfigStore.TileIsInLeftScreenGroup(bayNumber))
      {
        _followConsoleConfigStoreAssigner.SendToDisplays(LedValueEventArgs.On);
        _logger.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "CallToScreen: Channel View is locked to the left screen");
        return;
      }

      _followConsoleConfigStoreAssigner.SendToDisplays(LedValueEventArgs.Off);
      _logger.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "CallToScreen: Channel View is locked to the right screen");
    }

    private void CallToNearestScreen(int bayNumber)
    {
      // Example: bay 3 in the left group sets _leftScreenBayNumber to 3 and sends On. A later
      // press on right-group bay 9 sets _rightScreenBayNumber to 9 and sends Off, leaving the left
      // value at 3.
      if (ConsoleHardwareConfigStore.TileIsInLeftScreenGroup(bayNumber))
      {
        _logger.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "CallToScreen: Bay {0} is in left screen group.", bayNumber);

        _leftScreenBayNumber = bayNumber;
        _followConsoleConfigStoreAssigner.SendToDisplays(LedValueEventArgs.On);
        return;
      }

      _logger.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "CallToScreen: Bay {0} is in right screen group.", bayNumber);

      _rightScreenBayNumber = bayNumber;
      _followConsoleConfigStoreAssigner.SendToDisplays(LedValueEventArgs.Off);
    }

    private void RegisterCommands()
    {
      // Groups both commands under a KVMcontrol level that is added to the shared interpreter.
      CmdLevel logger = new CmdLevel("KVMcontrol", "KVM Control commands");

      logger.AddCmd(new Cmd("ShowScreens", "Show the nearest screens", ShowNearestScreens));
      logger.AddCmd(new Cmd("Show", "Show call to screen status", ShowStatus));

      Singleton<Interp>.Instance.AddCmd(logger);
    }

    private void ShowStatus()
    {
      // A null field prints as No value, which happens until an unlocked press has reached that
      // side.
      Console.WriteLine("Left call to screen: " + (_leftScreenBayNumber?.ToString() ?? "No value"));
      Console.WriteLine("Right call to screen: " + (_rightScreenBayNumber?.ToString() ?? "No value"));
    }

    private void ShowNearestScreens()
    {
      // Walks the same inclusive channel range as CreateCallToScreenFunctions and prints Left or
      // Right for each bay without changing any state.
      for (var bayNumber = AssignerRegularityHelper.Min(AssignerRegularity.Channel);
           bayNumber <= AssignerRegularityHelper.Max(AssignerRegularity.Channel);
           bayNumber++)
      {
        Console.WriteLine($"Nearest screen to channel tile bay number {bayNumber} is {(ConsoleHardwareConfigStore.TileIsInLeftScreenGroup(bayNumber) ? "Left" : "Right")}");
      }
    }

    /// <summary>
    /// A channel switch bound to one bay; it carries the bay number so that a press can tell the
    /// manager which tile was used.
    /// </summary>
    private class CallToScreenSwitchFunction : TriggerSwitchAssignerFunction
    {
      private readonly CallToScreenManager _callToScreenTracker;

      private readonly int _bayNumber;

      public CallToScreenSwitchFunction(int bayNumber, CallToScreenManager callToScreenTracker)
        : base($"Call To Screen", AssignerRegularity.Channel, bayNumber, AssignerRegularityHelper.MinimumIndex, null, null, LedStatus.On, LedColourType.Off, null)
      {
        _callToScreenTracker = callToScreenTracker;
        _bayNumber = bayNumber;
      }

      /// <summary>
      /// Called when the switch is pressed by the user on the surface
      /// </summary>
      protected override void TriggerInput()
      {
        // The manager decides between left and right, so this class holds no screen logic of its
        // own.
        _callToScreenTracker.SetDisplayForBay(_bayNumber);
      }
    }

    /// <summary>
    /// A momentary, press-hold output function at every regularity. Its Input does nothing, and the
    /// manager drives it through SendToDisplays.
    /// </summary>
    private class CallToScreenLeftFunction : AssignerFunction
    {
      public CallToScreenLeftFunction() : base("Call To Screen Left", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, DisplayAs.Legend, LedValueEventArgs.On, InputValidity.Momentary, OutputValidity.PressHold, DisplayUnits.Hardware, LedColourType.Off, true)
      {
      }

      /// <summary>
      /// Called when the switch is pressed by the user on the surface
      /// </summary>
      protected override void Input(ValueEventArgs e)
      {
      }
    }

  }
}
