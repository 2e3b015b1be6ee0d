/*
 * Builds the lower context panel of a broadcast channel strip as a tree of child view models, and
 * binds that tree to assigner controls. Each constructor creates its sections, exposes them
 * through properties and registers them with AddChildren. LoadInScope then hands each section a
 * scope narrowed by its own prefix, all beneath "LowerPanel.". The delay and insert sections
 * follow the same pattern for their own controls. The insert section also passes nested scopes to
 * its effect and routing children.
 */
using System.Collections.Generic;

using PRIRORA.Effects.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.ThetaPan;
using PRIRORA.ViewModel.Channel;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
  public class LowerContextAreaViewModel : ContainerViewModel, ILoadsInAssignerScope
  {
    private EQDisplayViewModel _eqGraph;
    private PannerVm _panner;
    private readonly ThetaPanGraphViewModel _thetaPanGraph;
    private readonly LedSwitchAssignerControlViewModel _thetaPanMode;
    private LowerContextDynamicsViewModel _dyn1;
    private LowerContextDynamicsViewModel _dyn2;
    private LowerContextDelayViewModel _delay;
    private LowerContextInsertViewModel _insert;
    private InputSectionViewModel _input;
    private RouteNamesAssignerControlViewModel _outputRoutes;
    private readonly SelectedBusFeedsViewModel _busFeeds;

    /// <summary>
    /// Each child is assigned to its property or field inside the AddChildren argument list, so the
    /// instance registered as a child is the same one the getters return. The two readonly fields
    /// have no setter, so they are assigned directly.
    /// </summary>
    public LowerContextAreaViewModel()
    {
      AddChildren(
        EQGraph = new EQDisplayViewModel(50, 6),
        Panner = new PannerVm(true),
        _thetaPanGraph = new ThetaPanGraphViewModel(null, null, null, null, ""), _thetaPanMode = new LedSwitchAssignerControlViewModel(),
        Dyn1 = new LowerContextDynamicsViewModel(),
        Dyn2 = new LowerContextDynamicsViewModel(),
        Delay = new LowerContextDelayViewModel(),
        Insert = new LowerContextInsertViewModel(),
        Input = new InputSectionViewModel(),
        OutputRoutes = new RouteNamesAssignerControlViewModel(),
        _busFeeds = new SelectedBusFeedsViewModel());
    }


    public EQDisplayViewModel EQGraph
    {
      get { return _eqGraph; }
      private set { _eqGraph = value; }
    }

    public PannerVm Panner
    {
      get { return _panner; }
      private set { _panner = value; }
    }

    public ThetaPanGraphViewModel ThetaPanGraph
    {
      get { return _thetaPanGraph; }
    }

    public LedSwitchAssignerControlViewModel ThetaPanMode
    {
      get { return _thetaPanMode; }
    }

    public LowerContextDynamicsViewModel Dyn1
    {
      get { return _dyn1; }
      private set { _dyn1 = value; }
    }

    public LowerContextDynamicsViewModel Dyn2
    {
      get { return _dyn2; }
      private set { _dyn2 = value; }
    }

    public LowerContextDelayViewModel Delay
    {
      get { return _delay; }
      private set { _delay = value; }
    }

    public LowerContextInsertViewModel Insert
    {
      get { return _insert; }
      private set { _insert = value; }
    }

    public InputSectionViewModel Input
    {
      get { return _input; }
      private set { _input = value; }
    }

    public RouteNamesAssignerControlViewModel OutputRoutes
    {
      get { return _outputRoutes; }
      private set { _outputRoutes = value; }
    }

    public SelectedBusFeedsViewModel BusFeeds
    {
      get { return _busFeeds; }
    }


    /// <summary>
    /// The outer scope is extended once with "LowerPanel." and then narrowed again per section, so
    /// each section's control names stay relative to its own prefix. The using block disposes that
    /// outer extended scope once every section has loaded.
    /// </summary>
    public void LoadInScope(AssignerScope assignerScope)
    {
      using (var extendedScope = assignerScope.Extend("LowerPanel."))
      {
        EQGraph.LoadInScope(extendedScope.Extend("EQ."));
        Panner.LoadInScope(extendedScope.Extend("Pan."));
        ThetaPanGraph.LoadInScope(extendedScope.Extend("ThetaPanGraph."));
        Dyn1.LoadInScope(extendedScope.Extend("Dyn1."));
        Dyn2.LoadInScope(extendedScope.Extend("Dyn2."));
        Delay.LoadInScope(extendedScope.Extend("Delay."));
        Insert.LoadInScope(extendedScope.Extend("Insert."));
        // Input receives the panel scope without an extra prefix, so its controls resolve directly
        // beneath "LowerPanel.".
        Input.LoadInScope(extendedScope);
        // These two controls are built by name inside the panel scope rather than through a nested
        // scope. The route control takes the dotted name "OutputSection.Routes" as a single
        // control name.
        OutputRoutes.BuildAssignerControl(extendedScope, "OutputSection.Routes");
        ThetaPanMode.BuildAssignerControl(extendedScope, "ThetaPanMode");
      }
    }
  }


  /// <summary>
  /// Holds the delay section's on switch, units display and value control; they are bound by name
  /// in LoadInScope.
  /// </summary>
  public class LowerContextDelayViewModel : ContainerViewModel, ILoadsInAssignerScope
  {
    private LedSwitchAssignerControlViewModel _in;
    private ValueDisplayStringViewModel _unitsDisplay;
    private RealAssignerControlViewModel _value;

    /// <summary>
    /// The properties are set inside AddChildren so the child list and the public properties share
    /// the same three instances.
    /// </summary>
    public LowerContextDelayViewModel()
    {
      AddChildren(
        In = new LedSwitchAssignerControlViewModel(),
        UnitsDisplay = new ValueDisplayStringViewModel(),
        Value = new RealAssignerControlViewModel());
    }

    public LedSwitchAssignerControlViewModel In
    {
      get { return _in; }
      private set { _in = value; }
    }

    public ValueDisplayStringViewModel UnitsDisplay
    {
      get { return _unitsDisplay; }
      private set { _unitsDisplay = value; }
    }

    public RealAssignerControlViewModel Value
    {
      get { return _value; }
      private set { _value = value; }
    }

    /// <summary>
    /// Each dictionary entry pairs a control with its name inside the given scope, so the names
    /// here are "In", "UnitsDisplay" and "Value" relative to whatever prefix the caller added. A
    /// repeated key would make the collection initializer throw, which is why each control appears
    /// once.
    /// </summary>
    public void LoadInScope(AssignerScope assignerScope)
    {
      assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                                          {
                                            {In, "In"},
                                            {UnitsDisplay, "UnitsDisplay"},
                                            {Value, "Value"}
                                          });
    }
  }


  /// <summary>
  /// Groups an insert's on switch, its send and return route selectors, the inserted effect and the
  /// strip routing information.
  /// </summary>
  public class LowerContextInsertViewModel : ContainerViewModel, ILoadsInAssignerScope
  {
    private LedSwitchAssignerControlViewModel _in;
    private RouteNamesAssignerControlViewModel _sendRoutes;
    private RouteNamesAssignerControlViewModel _returnRoutes;
    private InsertedEffectViewModel _insertedEffect;
    private StripRouting _routingInfo;

    /// <summary>
    /// The StripRouting and InsertedEffect children are created with the route controls, so they
    /// exist before LoadInScope reaches them.
    /// </summary>
    public LowerContextInsertViewModel()
    {
      AddChildren(
        In = new LedSwitchAssignerControlViewModel(),
        SendRoutes = new RouteNamesAssignerControlViewModel(),
        ReturnRoutes = new RouteNamesAssignerControlViewModel(),
        InsertedEffect = new InsertedEffectViewModel(),
        RoutingInfo = new StripRouting());
    }

    public LedSwitchAssignerControlViewModel In
    {
      get { return _in; }
      private set { _in = value; }
    }

    public RouteNamesAssignerControlViewModel SendRoutes
    {
      get { return _sendRoutes; }
      private set { _sendRoutes = value; }
    }

    public RouteNamesAssignerControlViewModel ReturnRoutes
    {
      get { return _returnRoutes; }
      private set { _returnRoutes = value; }
    }

    public InsertedEffectViewModel InsertedEffect
    {
      get { return _insertedEffect; }
      private set { _insertedEffect = value; }
    }

    public StripRouting RoutingInfo
    {
      get { return _routingInfo; }
      private set { _routingInfo = value; }
    }

    /// <summary>
    /// The three simple controls are built by name in the insert scope. The two composite children
    /// then load under their own "FX." and "RouteInfo." prefixes so their inner names cannot
    /// collide with these.
    /// </summary>
    public void LoadInScope(AssignerScope assignerScope)
    {
      assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                                          {
                                            {In, "In" },
                                            {SendRoutes, "SendRoutes"},
                                            {ReturnRoutes, "ReturnRoutes"}
                                          });
      InsertedEffect.LoadInScope(assignerScope.Extend("FX."));
      RoutingInfo.LoadInScope(assignerScope.Extend("RouteInfo."));
    }
  }
}
