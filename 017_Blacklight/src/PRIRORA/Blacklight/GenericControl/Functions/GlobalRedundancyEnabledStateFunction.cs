/*
 * Exposes a global redundancy on/off switch as an assigner function and passes each value to a
 * component that can request the redundancy-enabled state. Both the constructor and the Input
 * handler go through RequestRedundancyEnabled. That method asks the component for the change and
 * then echoes the value to displays.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace  PRIRORA.Blacklight.GenericControl.Functions
{
  public class GlobalRedundancyEnabledStateFunction : AssignerFunction
  {
    protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Blacklight.GenericControl.Functions.GlobalRedundancyEnabledStateFunction");

    private readonly ICanRequestSetRedundancyEnabledState m_hardwareComponent;
    
    public GlobalRedundancyEnabledStateFunction(FunctionId functionId, 
      ICanRequestSetRedundancyEnabledState configurableRedundancyEnabledStateComponent, bool initValue) : base(functionId, DisplayAs.Switch, null, InputValidity.BoolValue, OutputValidity.BoolValue, DisplayUnits.OnOff, LedColourType.NoLEDControl, true)
    {
      PriroraAssert.Assert(configurableRedundancyEnabledStateComponent != null, 
        "configurableRedundancyEnabledStateComponent is null");
      m_hardwareComponent = configurableRedundancyEnabledStateComponent;
      // Runs during construction, so the hardware request and display update for initValue happen
      // before the object is returned.
      RequestRedundancyEnabled(initValue);
    }

    protected override void Input(ValueEventArgs e)
    {
      var valueEvent = e as BoolValueEventArgs;
      // Non-bool value events are ignored, with no trace, status message or hardware request.
      if (valueEvent != null)
      {
        s_trace.TraceEvent(TraceEventType.Information, 0, "Input received: {0}", valueEvent.BoolValue);

        StatusBarLib.StatusBar.SendMessage(new StatusMsgEventArgs($"Setting global redundancy state to: {(valueEvent.BoolValue ? "Enabled" : "Not Enabled")}"));
        RequestRedundancyEnabled(valueEvent.BoolValue);
      }
    }
    
    private void RequestRedundancyEnabled(bool enabled)
    {
      m_hardwareComponent.RequestSetRedundancyEnabled(enabled);
      this.SendToDisplays(new BoolValueEventArgs(enabled));
    }
   
  }
}
