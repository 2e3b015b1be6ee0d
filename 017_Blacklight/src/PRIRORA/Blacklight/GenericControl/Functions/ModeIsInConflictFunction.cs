/*
 * Tracks whether a port's requested or configured BlacklightPortMode disagrees with the mode the
 * driver detects, and exposes the result as a read-only bool switch. After the driver reports
 * InitControlComplete, four driver events are handled. A requested-mode change may be promoted
 * into the configured mode, and each configured mode is remembered per physical family. A
 * physical-mode change restores the remembered mode, and a detected-mode change just recomputes
 * the flag.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.Blacklight.GenericControl.Functions
{
  /// <summary>
  /// A read-only function to indicate if the BlacklightPortMode is in conflict
  /// </summary>
  public class ModeIsInConflictFunction : BoolGenericFunction
  {
    private static readonly BoolValueEventArgs ModeIsInConflictInitValue = BoolValueEventArgs.False;
    private static readonly string[] ModeIsInConflictLegends = new []{"MdCf", "Mode Conflict", "Mode Is In Conflict" };
    private readonly PrimaryBlacklightPortDriver m_blacklightPortDriver;

    /// <summary>
    /// Last configured mode classed as a blacklight-family mode; requested again when the physical
    /// mode switches to BlackLight.
    /// </summary>
    public BlacklightPortMode PreviousBlacklightPortMode { get; set; }
    /// <summary>
    /// Same role for the XLight family; requested again when the physical mode switches to
    /// XLighting.
    /// </summary>
    public BlacklightPortMode PreviousXLightPortMode { get; set; }

    public ModeIsInConflictFunction(FunctionId functionId, PrimaryBlacklightPortDriver blacklightPortDriver)
      : base(ModeIsInConflictInitValue, false)
    {
      SetFunctions(
        new SwitchGenericAssignerFunction(functionId, ModeIsInConflictLegends, this),
        new NoGenericStorage(this),
        new NoGenericGrouping(this));

      m_blacklightPortDriver = blacklightPortDriver;
      // Only InitControlComplete is subscribed here. The other handlers attach when it fires, so
      // mode changes before then leave the flag at its False initial value.
      blacklightPortDriver.InitControlComplete += OnInitControlComplete;
    }

    protected override void UpdateHardware()
    {
      //This is a read-only function, so we don't want to update any hardware.
    }

    private void OnInitControlComplete(object sender, EventArgs e)
    {
      m_blacklightPortDriver.RequestedBlacklightPortMode.BlacklightPortModeChanged += OnRequestedBlacklightPortModeChanged;
      m_blacklightPortDriver.ConfiguredBlacklightPortMode.BlacklightPortModeChanged += OnConfiguredBlacklightPortModeChanged;
      m_blacklightPortDriver.PhysicalPortMode.PhysicalPortModeChanged += OnPhysicalPortModeChanged;
      m_blacklightPortDriver.DetectedDeviceTypeChanged += OnDetectedModeChanged;
    }

    private void OnPhysicalPortModeChanged(object sender, EventArgs eventArgs)
    {
      var physicalModeEventArgs = eventArgs as PhysicalPortModeEventArgs;
      PriroraAssert.Assert(physicalModeEventArgs != null);
      // Switching family requests the mode last recorded for the new family. For example,
      // returning to BlackLight after Blacklight30 was configured requests Blacklight30. If the
      // remembered value is NoBlacklight, it requests Blacklight16, or XLightStandardSpeed for
      // XLighting.
      if (physicalModeEventArgs.EnumValue == PhysicalPortMode.BlackLight)
      {
        //Restore previous blacklight mode on this port
        if (PreviousBlacklightPortMode != BlacklightPortMode.NoBlacklight)
        {
          PriroraAssert.Assert(PreviousBlacklightPortMode != BlacklightPortMode.XLightStandardSpeed);
          m_blacklightPortDriver.RequestedBlacklightPortMode.BlacklightPortMode = PreviousBlacklightPortMode;
        }
        else
        {
          m_blacklightPortDriver.RequestedBlacklightPortMode.BlacklightPortMode = BlacklightPortMode.Blacklight16;
        }
      }
      else if (physicalModeEventArgs.EnumValue == PhysicalPortMode.XLighting)
      {
        //Restore previous XLight mode on this port
        if (PreviousXLightPortMode != BlacklightPortMode.NoBlacklight)
        {
          PriroraAssert.Assert(PreviousXLightPortMode != BlacklightPortMode.Blacklight16 &&
                           PreviousXLightPortMode != BlacklightPortMode.Blacklight30);
          m_blacklightPortDriver.RequestedBlacklightPortMode.BlacklightPortMode = PreviousXLightPortMode;
        }
        else
        {
          m_blacklightPortDriver.RequestedBlacklightPortMode.BlacklightPortMode = BlacklightPortMode.XLightStandardSpeed;
        }
      }
      else
      {
        // Any physical mode other than BlackLight or XLighting fails the assertion and leaves the
        // requested mode unchanged.
        PriroraAssert.Assert(false);
      }
    }

    private void OnRequestedBlacklightPortModeChanged(object sender, EventArgs eventArgs)
    {
      var requestedBlacklightPortMode = m_blacklightPortDriver.RequestedBlacklightPortMode.BlacklightPortMode;
      
      //If a user deactivated an unsupported mode, emulate it instead. Otherwise, assume the user changed the mode to another supported one,
      //and update the config accordingly.
      if (IsInConflictWithDetectedMode() == false &&
          requestedBlacklightPortMode != BlacklightPortMode.NoBlacklight)
      {
        m_blacklightPortDriver.ConfiguredBlacklightPortMode.BlacklightPortMode = m_blacklightPortDriver.RequestedBlacklightPortMode.BlacklightPortMode;
        m_blacklightPortDriver.RequestedBlacklightPortMode.BlacklightPortMode = BlacklightPortMode.NoBlacklight;
      }
      SetValue(new BoolValueEventArgs(IsInConflictWithDetectedMode()), false);
    }

    private void OnConfiguredBlacklightPortModeChanged(object sender, EventArgs eventArgs)
    {
      SetValue(new BoolValueEventArgs(IsInConflictWithDetectedMode()), false);

      var configuredPortModeEventArgs = eventArgs as BlacklightPortModeEventArgs;
      PriroraAssert.Assert(configuredPortModeEventArgs != null);
      var configuredMode = configuredPortModeEventArgs.EnumValue;
      
      //record values when unsupported mode is selected
      if (PreviousBlacklightPortMode != configuredMode && configuredMode.IsPhysicalBlacklightMode())
      {
        PreviousBlacklightPortMode = configuredMode;
      }
      if (PreviousXLightPortMode != configuredMode && configuredMode.IsPhysicalXLightMode())
      {
        PreviousXLightPortMode = configuredMode;
      }
    }

    private void OnDetectedModeChanged(object sender, EventArgs eventArgs)
    {
      SetValue(new BoolValueEventArgs(IsInConflictWithDetectedMode()), false);
    }

    private bool IsInConflictWithDetectedMode()
    {
      var requestedMode = m_blacklightPortDriver.RequestedBlacklightPortMode.BlacklightPortMode;
      var configuredMode = m_blacklightPortDriver.ConfiguredBlacklightPortMode.BlacklightPortMode;
      
      var detectedMode = m_blacklightPortDriver.DetectedMode;

      // A pending request takes precedence over the configured mode. Example: requested
      // NoBlacklight, configured Blacklight16 and detected Blacklight30 tests Blacklight16 and
      // returns true. With NoBlacklight detected, the result is false whatever is set.
      var testMode = requestedMode != BlacklightPortMode.NoBlacklight ? requestedMode : configuredMode;

      return detectedMode != BlacklightPortMode.NoBlacklight && testMode != detectedMode;
    }
  }
}
