/*
 * Groups the controls of a dynamics section: in-circuit switches, transfer-function views, gain
 * and gate meters, and two mode switches. The compressor and limiter transfer functions share the
 * CompLimiterIn switch, while the de-esser and gate each have their own. The DeEssMode and
 * LimiterMode LEDs decide which of the compressor, limiter or de-esser transfer functions is
 * exposed as CompLimiterDeEsserFunction. That choice is made once in the constructor and again on
 * every mode LED change. LoadInScope binds the transfer functions under prefixed scopes and the
 * plain controls by name.
 */
using PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Dynamics;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
  public class LowerContextDynamicsViewModel : ContainerViewModel, ILoadsInAssignerScope
  {
    private LedSwitchAssignerControlViewModel compLimiterIn;

    private LedSwitchAssignerControlViewModel gateIn;

    private LedSwitchAssignerControlViewModel deEsserIn;

    private MmDynamicsSectionCompTransferFunctionViewModel compTransferFunction;

    private MmDynamicsSectionCompTransferFunctionViewModel limiterTransferFunction;

    private MmDynamicsSectionDeEsserTransferFunctionViewModel deEsserTransferFunction;

    private MmDynamicsSectionGateTransferFunctionViewModel gateTransferFunction;

    private MeterViewModel compDeEssGainMeter;

    private MeterViewModel gateGainMeter;

    private DynamicsSectionGateStatusMeterViewModel gateStatusMeter;

    private LedSwitchAssignerControlViewModel limiterMode;

    private LedSwitchAssignerControlViewModel deEssMode;

    /// <summary>
    /// Always points at one of the compressor, limiter or de-esser transfer-function instances,
    /// never at a separate object.
    /// </summary>
    private DynamicsSectionTransferFunctionViewModel compLimiterDeEsserFunction;

    public LowerContextDynamicsViewModel()
    {
      // Arguments run left to right, so CompLimiterIn, GateIn and DeEsserIn are already set when
      // the transfer-function initializers read them as InCircuitSwitch.
      this.AddChildren(
        this.CompLimiterIn = new LedSwitchAssignerControlViewModel(),
        this.GateIn = new LedSwitchAssignerControlViewModel(),
        this.DeEsserIn = new LedSwitchAssignerControlViewModel(),
        this.CompTransferFunction = new MmDynamicsSectionCompTransferFunctionViewModel
        {
          InCircuitSwitch = this.CompLimiterIn
        },
        this.LimiterTransferFunction = new MmDynamicsSectionCompTransferFunctionViewModel
        {
          InCircuitSwitch = this.CompLimiterIn
        },
        this.DeEsserTransferFunction = new MmDynamicsSectionDeEsserTransferFunctionViewModel
        {
          InCircuitSwitch = this.DeEsserIn
        },
        this.GateTransferFunction = new MmDynamicsSectionGateTransferFunctionViewModel
        {
          InCircuitSwitch = this.GateIn
        },
        this.CompDeEssGainMeter = new MeterViewModel(),
        this.GateGainMeter = new MeterViewModel(),
        this.GateStatusMeter = new DynamicsSectionGateStatusMeterViewModel(),
        this.LimiterMode = new LedSwitchAssignerControlViewModel(),
        this.DeEssMode = new LedSwitchAssignerControlViewModel());

      // Either mode LED changing reruns the selection, since the result depends on both.
      this.DeEssMode.BoolLedStateChanged += this.OnModeChanged;
      this.LimiterMode.BoolLedStateChanged += this.OnModeChanged;
      // Runs the selection once at construction so CompLimiterDeEsserFunction is set before any
      // LED event arrives.
      this.OnModeChanged(null, EventArgs.Empty);
    }

    #region public properties.

    public LedSwitchAssignerControlViewModel CompLimiterIn
    {
      get { return this.compLimiterIn; }

      private set { this.compLimiterIn = value; }
    }

    public LedSwitchAssignerControlViewModel GateIn
    {
      get { return this.gateIn; }

      private set { this.gateIn = value; }
    }

    public LedSwitchAssignerControlViewModel DeEsserIn
    {
      get { return this.deEsserIn; }

      private set { this.deEsserIn = value; }
    }

    public MmDynamicsSectionCompTransferFunctionViewModel CompTransferFunction
    {
      get
      {
        return this.compTransferFunction;
      }

      private set
      {
        this.compTransferFunction = value;
      }
    }

    public MmDynamicsSectionCompTransferFunctionViewModel LimiterTransferFunction
    {
      get
      {
        return this.limiterTransferFunction;
      }

      private set
      {
        this.limiterTransferFunction = value;
      }
    }

    public MmDynamicsSectionDeEsserTransferFunctionViewModel DeEsserTransferFunction
    {
      get
      {
        return this.deEsserTransferFunction;
      }

      private set
      {
        this.deEsserTransferFunction = value;
      }
    }

    public MmDynamicsSectionGateTransferFunctionViewModel GateTransferFunction
    {
      get { return this.gateTransferFunction; }

      private set { this.gateTransferFunction = value; }
    }

    public MeterViewModel CompDeEssGainMeter
    {
      get
      {
        return this.compDeEssGainMeter;
      }

      private set
      {
        this.compDeEssGainMeter = value;
      }
    }

    public MeterViewModel GateGainMeter
    {
      get
      {
        return this.gateGainMeter;
      }

      private set
      {
        this.gateGainMeter = value;
      }
    }

    public DynamicsSectionGateStatusMeterViewModel GateStatusMeter
    {
      get { return this.gateStatusMeter; }

      private set { this.gateStatusMeter = value; }
    }

    public LedSwitchAssignerControlViewModel LimiterMode
    {
      get { return this.limiterMode; }

      private set { this.limiterMode = value; }
    }

    public LedSwitchAssignerControlViewModel DeEssMode
    {
      get { return this.deEssMode; }

      private set { this.deEssMode = value; }
    }

    public DynamicsSectionTransferFunctionViewModel CompLimiterDeEsserFunction
    {
      get { return this.compLimiterDeEsserFunction; }

      private set { this.compLimiterDeEsserFunction = value; }
    }

    #endregion public properties.

    /// <summary>
    /// DeEss off and Limiter off gives the compressor; DeEss off and Limiter on gives the limiter;
    /// DeEss on gives the de-esser whatever the limiter state, so de-ess wins over limiter.
    /// </summary>
    private void OnModeChanged(object sender, EventArgs e)
    {
      if (!this.DeEssMode.BoolLedState && !this.LimiterMode.BoolLedState)
      {
        this.CompLimiterDeEsserFunction = this.CompTransferFunction;
      }
      else if (this.DeEssMode.BoolLedState == false && this.LimiterMode.BoolLedState)
      {
        this.CompLimiterDeEsserFunction = this.LimiterTransferFunction;
      }
      else
      {
        this.CompLimiterDeEsserFunction = this.DeEsserTransferFunction;
      }

      // The notification is raised on every call, even when the selected function has not changed.
      this.OnPropertyChanged("CompLimiterDeEsserFunction");
    }

    /// <summary>
    /// The compressor and limiter views share one type, so the "Comp." and "Limiter." prefixes
    /// alone keep their controls apart. The gate status meter gets the scope without a prefix.
    /// CompLimiterDeEsserFunction needs no loading of its own because it refers to one of the three
    /// instances loaded here.
    /// </summary>
    public void LoadInScope(AssignerScope assignerScope)
    {
      this.CompTransferFunction.LoadInScope(
        assignerScope.Extend("Comp."));
      this.LimiterTransferFunction.LoadInScope(
        assignerScope.Extend("Limiter."));
      this.DeEsserTransferFunction.LoadInScope(
        assignerScope.Extend("DeEsser."));
      this.GateTransferFunction.LoadInScope(
        assignerScope.Extend("Gate."));
      this.GateStatusMeter.LoadInScope(
        assignerScope);
      // Each control is bound to the name paired with it; these names must match what the scope
      // expects.
      assignerScope.BuildAssignerControls(
        new Dictionary<IBuildsAssignerControl, string>
        {
          { this.CompLimiterIn, "CompLimiterIn" },
          { this.GateIn, "GateIn" },
          { this.DeEsserIn, "DeEsserIn" },
          { this.CompDeEssGainMeter, "CompDeEssGainMeter" },
          { this.GateGainMeter, "GateGainMeter" },
          { this.LimiterMode, "LimiterMode" },
          { this.DeEssMode, "DeEssMode" }
        });
    }
  }
}
