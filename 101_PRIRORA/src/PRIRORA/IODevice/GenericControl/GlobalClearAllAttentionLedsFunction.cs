using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IODevice.GenericControl
{
  /// <summary>
  /// A function which is capable to clear all attention LED functions globally.
  /// </summary>
  public class GlobalClearAllAttentionLedsFunction : AssignerFunction
  {
    /// <summary>
    /// Initial value of this function. Default:
    /// <see cref="LedValueEventArgs.Off"/>.
    /// </summary>
    public static readonly LedValueEventArgs DefaultValue = LedValueEventArgs.Off;

    /// <summary>
    /// Legends of this function. Default: "AtCA", "Clear All Att".
    /// </summary>
    public static readonly string[] Legends = { "AtCA", "Clear All Att" };

    /// <summary>
    /// Registered functions are never removed, so every registered LED is cleared on each
    /// clear-all.
    /// </summary>
    private readonly List<BoolGenericFunction> _attentionLeds = new List<BoolGenericFunction>();
    private GlobalClearAllAttentionLedsFunction() :
      base("ClearAllAttentionLeds", AssignerRegularity.Always, 0, 0,
      DisplayAs.Led, DefaultValue, InputValidity.Valid,
        OutputValidity.Valid, DisplayUnits.Always,
      LedColourType.Normal, true)
    {
      AddLegends(Legends);
    }

    /// <summary>
    /// A single instance is created in the static initializer and shared by all devices.
    /// </summary>
    private static readonly GlobalClearAllAttentionLedsFunction _instance =
      new GlobalClearAllAttentionLedsFunction();

    /// <summary>
    /// Singleton.
    /// </summary>
    public static GlobalClearAllAttentionLedsFunction Instance
    {
      get { return _instance; }
    }

    /// <summary>
    /// Register a device's attention led function. Call this for each device
    /// which uses "clear all attention leds" function and pass the attention
    /// led function to this function.
    /// </summary>
    /// <param name="boolGenericFunction">Attention led function.</param>
    public void RegisterAttentionLedsClearingFunction
      (BoolGenericFunction boolGenericFunction)
    {
      // Locked because registration and clearing can run on different threads; adding the same
      // function twice makes it receive the value twice.
      lock (_attentionLeds)
      {
        _attentionLeds.Add(boolGenericFunction);
      }
    }

    /// <summary>
    /// Method to handle and process input values which are send from the
    /// connected IO-Devices.
    /// </summary>
    /// <param name="e">The input value.</param>
    protected override void Input(ValueEventArgs e)
    {
      var switchValueEventArgs = e as SwitchValueEventArgs;
      if (switchValueEventArgs == null) { return; }
      var switchValue = switchValueEventArgs.SwitchValue;
      // Only the turn-on edge clears; turn-off events are ignored.
      if (switchValue == SwitchEventType.TurnOn ||
          switchValue == SwitchEventType.HardwareTurnOn)
      {
        ClearAllAttentionLeds();
      }
    }

    /// <summary>
    /// Clear all device attention Leds.
    /// </summary>
    public void ClearAllAttentionLeds()
    {
      // True is sent to each registered function; that function decides what True does to its LED.
      var attentionLedClearValue = BoolValueEventArgs.True;
      lock (_attentionLeds)
      {
        foreach (var function in _attentionLeds)
        {
          function.SetValue(attentionLedClearValue);
        }
      }
    }
  }
}
