/*
 * One numbered strip in an overview bank. It holds view models for the meters, name, colour,
 * fader-panel switches, dynamics meters and switches, fader-type selectors, automation states and
 * status flags, all added as children when constructed. LoadInScope is called with the bank's
 * scope and extends it into a GlobalStripControls scope for the select switch and a StripControls
 * scope with per-panel sub-scopes. Each scope is keyed to the strip Number, and every view model
 * is bound there to its control name. The offline I/O indicator is wired to the signal meter,
 * which then knows whether its input source is offline.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.OverviewScreen.Shared.Data {
  public class OverviewStripViewModel : ContainerViewModel, ILoadsInAssignerScope {
    public OverviewStripViewModel(int number) {
      Number = number;

      // The children added here are the same instances that LoadInScope binds; the signal meter
      // shows at most 6 bars and the channel name at most 4 characters.
      AddChildren(
          SignalMeters =
              new MeterViewModel {
                MaxDisplayBars = 6
              },
          OfflineIoIndication = new OfflineIoIndicationViewModel(),
          ChannelName = new LabelDisplayViewModel { MaxLabelLength = 4 },
          ChannelColour = new LedAssignerControlViewModel(),
          Selected = new LedSwitchAssignerControlViewModel(),
          SelectSwitch = new LedSwitchAssignerControlViewModel(),
          Gain = new SelectableRealAssignerControlData(),
          Afl = new LedSwitchAssignerControlViewModel(),
          Query = new LedSwitchAssignerControlViewModel(),
          Mute = new LedSwitchAssignerControlViewModel(),
          Pfl = new LedSwitchAssignerControlViewModel(),
          Insert = new LedSwitchAssignerControlViewModel(),
          Dynamics1Compressor = new MeterViewModel(),
          Dynamics2Compressor = new MeterViewModel(),
          Dynamics1Gate = new MeterViewModel(),
          Dynamics2Gate = new MeterViewModel(),
          Dynamics1GateIn = new LedSwitchAssignerControlViewModel(),
          Dynamics2GateIn = new LedSwitchAssignerControlViewModel(),
          Dynamics1DeEsserMode = new LedSwitchAssignerControlViewModel(),
          Dynamics2DeEsserMode = new LedSwitchAssignerControlViewModel(),
          AutomixOn = new LedSwitchAssignerControlViewModel(),
          AfvFader = new EnumAssignerControlViewModel<PathFaderType>(),
          PaFader = new EnumAssignerControlViewModel<PathFaderType>(),
          PathLive = new LedSwitchAssignerControlViewModel(),
          AutomationStates = new PathAutomationStatesViewModel(),
          DspDeallocated = new LedSwitchAssignerControlViewModel()
          );

      // Each time the offline indication changes, its current value is passed to the signal meter.
      OfflineIoIndication.OfflineIoIndicationChanged += (d, e) => SignalMeters.SetInputSourceIsOfflineState(OfflineIoIndication.OfflineIoIndication);
    }

    public int Number { get; }
    /// <summary>
    /// True for strips 2, 4, 6 and so on; numbering starts at 1, so the first strip is odd.
    /// </summary>
    public bool IsNumberEven { get { return Number % 2 == 0; } }

    public MeterViewModel SignalMeters { get; }
    public LabelDisplayViewModel ChannelName { get; }
    public LedAssignerControlViewModel ChannelColour { get; }
    public LedSwitchAssignerControlViewModel Selected { get; }
    public LedSwitchAssignerControlViewModel SelectSwitch { get; }
    public SelectableRealAssignerControlData Gain { get; }
    public LedSwitchAssignerControlViewModel Afl { get; }
    public LedSwitchAssignerControlViewModel Query { get; }
    public LedSwitchAssignerControlViewModel Mute { get; }
    public LedSwitchAssignerControlViewModel Pfl { get; }
    public LedSwitchAssignerControlViewModel Insert { get; }
    public MeterViewModel Dynamics1Compressor { get; }
    public MeterViewModel Dynamics2Compressor { get; }
    public MeterViewModel Dynamics1Gate { get; }
    public MeterViewModel Dynamics2Gate { get; }
    public LedSwitchAssignerControlViewModel Dynamics1GateIn { get; }
    public LedSwitchAssignerControlViewModel Dynamics2GateIn { get; }
    public LedSwitchAssignerControlViewModel Dynamics1DeEsserMode { get; }
    public LedSwitchAssignerControlViewModel Dynamics2DeEsserMode { get; }
    public LedSwitchAssignerControlViewModel AutomixOn { get; }
    public LedSwitchAssignerControlViewModel PathLive { get; }
    public PathAutomationStatesViewModel AutomationStates { get; }
    public EnumAssignerControlViewModel<PathFaderType> AfvFader { get; }
    public EnumAssignerControlViewModel<PathFaderType> PaFader { get; }
    public OfflineIoIndicationViewModel OfflineIoIndication { get; }
    public LedSwitchAssignerControlViewModel DspDeallocated { get; }

    public void LoadInScope(AssignerScope assignerScope) {
      // With the bank prefix this gives, for example, OverviewBank03.GlobalStripControls., the
      // control group that the bank links per strip using the same 1-based regular.
      using (var gsc = assignerScope.Extend("GlobalStripControls.")) {
        gsc.Regularity = AssignerRegularity.SingleFunction;
        // The regular is the strip Number, so strip 5 binds to instance 5 of each function in this
        // scope.
        gsc.Regular = Number;
        gsc.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>() {
          {SelectSwitch, "SelectSwitch"},
        });
      }
      using (var strip = assignerScope.Extend("StripControls.")) {
        strip.Regularity = AssignerRegularity.SingleFunction;
        strip.Regular = Number;
        strip.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>() {
          {Selected, "Selected"},
          {AutomixOn, "AutomixOn"},
          {AfvFader, "AfvFader"},
          {PaFader, "PaFader"},
          {DspDeallocated, "DspDeallocated"},
          {PathLive, "PathLive"},
        });
        // The fader panel controls are named under StripControls.FaderPanel. within the bank
        // prefix, for example OverviewBank03.StripControls.FaderPanel.Gain.
        strip.Extend("FaderPanel.").BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>() {
          {Gain, "Gain"},
          {Afl, "Afl"},
          {Query, "Query"},
          {Mute, "Mute"},
          {Pfl, "Pfl"},
        });

        // Automation states load into their own FaderPanel sub-scope and bind their controls
        // there.
        AutomationStates.LoadInScope(strip.Extend("FaderPanel."));

        // Binds the compressor and gate meters and the gate-in and de-esser switches for both
        // dynamics sections.
        strip.Extend("DynamicsPanel.").BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>() {
          {Dynamics1Compressor, "Dynamics1Compressor"},
          {Dynamics2Compressor, "Dynamics2Compressor"},
          {Dynamics1Gate, "Dynamics1Gate"},
          {Dynamics2Gate, "Dynamics2Gate"},
          {Dynamics1GateIn, "Dynamics1GateIn"},
          {Dynamics2GateIn, "Dynamics2GateIn"},
          {Dynamics1DeEsserMode, "Dynamics1DeEsserMode"},
          {Dynamics2DeEsserMode, "Dynamics2DeEsserMode"},
        });
        // Insert binds to the nested name "Insert.InsertBox" under LowerPanel, not simply to
        // "Insert".
        strip.Extend("LowerPanel.").BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>() {
          {Insert, "Insert.InsertBox"},
          {ChannelName, "ChannelName"},
          {ChannelColour, "ChannelColour"},
        });
        // The signal meter binds under the singular name "SignalMeter"; the offline indicator then
        // loads in a separate MeterPanel sub-scope.
        strip.Extend("MeterPanel.").BuildAssignerControl(SignalMeters, "SignalMeter");
        OfflineIoIndication.LoadInScope(strip.Extend("MeterPanel."));
      }
    }
  }
}
