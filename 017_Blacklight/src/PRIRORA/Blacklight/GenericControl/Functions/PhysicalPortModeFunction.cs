/*
 * Holds one port's PhysicalPortMode as an enum generic function, stored as a global showfile
 * setting and changed through button-style assigner actions. Each hardware update may forward the
 * mode to the audio engine's physical port mode controller. It then raises PhysicalPortModeChanged
 * with the current value and port number. GetInitValue supplies the default mode for a given port
 * and model.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.AudioEngineLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.SettingsViewer;

namespace PRIRORA.Blacklight.GenericControl.Functions
{
  public class PhysicalPortModeFunction : EnumGenericFunction<PhysicalPortMode>, IProvidesPhysicalPortMode
  {
    /// <summary>
    /// Adds tracing of accepted assigner actions; the returned value and ignoreAction flag come
    /// unchanged from the base class.
    /// </summary>
    private class PhysicalPortModeAssignerFunction : EnumGenericAssignerFunction<PhysicalPortMode>
    {
      public PhysicalPortModeAssignerFunction(FunctionId functionId, string[] legends, EnumGenericFunction<PhysicalPortMode> genericFunction)
        : base(functionId.Name, functionId.Regularity, functionId.Regular, functionId.Index, legends, genericFunction,
          DisplayAs.Buttons)
      {
      }
      public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue,
        ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
      {
        ValueEventArgs actionValue = base.AssignerAction(currentDisplayValue, currentUngroupedValue,
          linkedRawInputVal,
          out ignoreAction);
        if (ignoreAction == false)
        {
          s_trace.TraceEvent(TraceEventType.Information, 0, "PhysicalPortModeFunction {0} received input {1} from {2} so applying {3}.",
            Name, linkedRawInputVal, linkedRawInputVal.SurfaceId, actionValue);
        }
        return actionValue;
      }
    }

    public event EventHandler PhysicalPortModeChanged;
    
    /// <summary>
    /// Only the port with this number is forwarded to the audio engine in UpdateHardware.
    /// </summary>
    private const int UserPanelPhysicalLayoutNumber = 1;
    private readonly int m_port;
    public static readonly PhysicalPortMode[] ValidModes = BlacklightPortModeHelper.ValidPhysicalPortModes();
    public static readonly string[] Legends = new[] { "PPM", "PhysicalPortMode" };
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PhysicalPortModeFunction",
      SourceLevels.Information);

    /// <summary>
    /// Models checked by GetInitValue for the port-2 XLighting default; the set below is the one
    /// UpdateHardware checks.
    /// </summary>
    private static readonly HashSet<Model> PreviousLinearAudioGuardBlacklightPortModesSupported = new()
    {
      Model.BlacklightMc2,
      Model.BlacklightXl,
      Model.BlacklightRs,
      Model.BlacklightFox
    };
    
    private static readonly HashSet<Model> LinearAudioGuardBlacklightPortModesSupported = new()
    {
      Model.AwsLiveRs,
      Model.AwsLivemX,
      Model.AwsLiveAws,
      Model.AwsLiveFox,
      Model.AwsLivemXi,
      Model.AwsLiveRSi
    };
    
    public PhysicalPortMode PhysicalPortMode
    {
      get { return CurrentEnumValue.EnumValue; }
      set { SetValue(new EnumValueEventArgs<PhysicalPortMode>(value), false); }
    }

    public static PhysicalPortMode GetInitValue(int portNumber, Model model)
    {
      // Example: port 2 on BlacklightXl starts as XLighting. Port 1 on that model, or port 2 on
      // AwsLiveRs, starts as BlackLight.
      if (portNumber == 2 && PreviousLinearAudioGuardBlacklightPortModesSupported.Contains(model))
        return PhysicalPortMode.XLighting;
      return PhysicalPortMode.BlackLight;
    }

    protected override void UpdateHardware()
    {
      var model = SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue();
      
      // Reads the current system model at each update, not the model at construction. For other
      // ports or models only the event is raised.
      if (m_port == UserPanelPhysicalLayoutNumber && LinearAudioGuardBlacklightPortModesSupported.Contains(model))
      {
        AudioEngineLib.AudioEngine.Instance.PhysicalPortModeHardwareController.SetPhysicalPortMode(CurrentEnumValue.EnumValue);
      }

      SendEvent();
    }

    private void SendEvent()
    {
      PhysicalPortModeChanged?.Invoke(this, new PhysicalPortModeEventArgs(CurrentEnumValue, m_port));
    }
    
    public PhysicalPortModeFunction(FunctionId functionId, string[] legends, EnumValueEventArgs<PhysicalPortMode> initValue, IEnumerable<PhysicalPortMode> validEntries) 
      : base(initValue, validEntries, false)
    {
      SetFunctions(new PhysicalPortModeAssignerFunction(functionId, legends, this), new ShowfileStorageGenericStorage(this, GenericStorageProjectItemType.GlobalSetting), new NoGenericGrouping(this));
      // Read after SetFunctions has installed the assigner function, taking the Regular part of
      // its Id as this port's number.
      m_port = GenericAssignerFunction.Id.Regular;
    }
  }
}
