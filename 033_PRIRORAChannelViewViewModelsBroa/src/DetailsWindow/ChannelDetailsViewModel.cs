/*
 * Builds the channel details window from many section view models that all follow one selected
 * path. The constructor first creates the shared pieces: presets, selected path, routing, auto
 * routing, and the event list with its three event views. It then creates the sections that take
 * those pieces as arguments, so the two batches must stay in this order. When the master selected
 * path changes, OnSelectedPathChanged pushes the new path into routing, auto routing, presets and
 * the three event view models. Load binds window-level controls in a Regularity2 scope under name
 * prefixes, and MakeInitialAssignments links the global bay control group to its function group.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.ChannelView.ViewModels.Broadcast.Presets;
using ChannelView.ViewModels.Common.ChannelStrips;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.QuickControlLabels.Data;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Routing.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.Events;
using PRIRORA.ViewModel.Presets;
using PRIRORA.ViewModel.Routing;
using System;
using PRIRORA.UIConfig;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
  /// <summary>
  /// Represents the channel details window.
  /// </summary>
  public class ChannelDetailsViewModel : ContainerViewModel, IMakesInitialAssignments
  {
    /// <summary>
    /// All these fields are readonly and assigned only in the constructor, mostly inside
    /// AddChildren argument lists.
    /// </summary>
    private readonly SelectedPathViewModel selectedPath;
    private readonly SingleSubjectRoutingViewModel pathRouting;
    private readonly PathAutoRouting pathAutoRouting;
    private readonly EyeconixViewModel eyeconix;
    private readonly DelayViewModel delay;
    private readonly DynamicsSectionViewModel dynamics1;
    private readonly DynamicsSectionViewModel dynamics2;
    private readonly EQFiltersViewModel eqFilters;
    private readonly FaderViewModel fader;
    private readonly InputViewModel input;
    private readonly InsertViewModel insert;
    private readonly PanViewModel pan;
    private readonly RoutingViewModel routing;
    private readonly EventListDisplayViewModel eventListDisplay;
    private readonly FaderStartEventsViewModel faderStartEvents;
    private readonly AfvEventsViewModel afvEvents;
    private readonly PathEventsViewModel pathEvents;
    private readonly PathPresetsViewModel pathPresets;
    private readonly QuickControlLabelsViewModel quickControlLabels;
    private readonly LedSwitchAssignerControlViewModel bayLock;
    private readonly RouteFeedListViewModel feedPoints;
    private readonly ValueDisplayStringViewModel currentParamDisplay;
    private readonly BaySectionSelectorViewModel baySectionSelector;
    private readonly PathRecallProtectIndicatorViewModel pathRecallProtectIndicators;
    private readonly BoolLedStateViewModel pathRecallProtectOn;

    #region ChannelDetailsProperties
    /// <summary>
    /// Load uses this as its scope's regularity, with Regular set to AssignerRegularityHelper.Min
    /// of the same value.
    /// </summary>
    public const AssignerRegularity Regularity = AssignerRegularity.Regularity2;

    // core signal generator component containing regularity selections
    public SelectedPathViewModel SelectedPath
    {
      get { return selectedPath; }
    }

    public SingleSubjectRoutingViewModel PathRouting
    {
      get { return pathRouting; }
    }
    public PathAutoRouting PathAutoRouting
    {
      get { return pathAutoRouting; }
    }

    /// <summary>
    /// Static and shared, so the PathAutoRouting context of every instance gets the destination
    /// side of Delay1 as its routing point.
    /// </summary>
    static readonly IoRoutingPoint autoRoutingPoint = new IoRoutingPoint
    {
      IoStyle = IoStyle.Destination,
      RoutingPoint = RoutingPoint.Delay1
    };


    public EyeconixViewModel Eyeconix
    {
      get { return eyeconix; }
    }

    public DelayViewModel Delay
    {
      get { return delay; }
    }

    public DynamicsSectionViewModel Dynamics1
    {
      get { return dynamics1; }
    }

    public DynamicsSectionViewModel Dynamics2
    {
      get { return dynamics2; }
    }

    public EQFiltersViewModel EQFilters
    {
      get { return eqFilters; }
    }

    public FaderViewModel Fader
    {
      get { return fader; }
    }

    public InputViewModel Input
    {
      get { return input; }
    }

    public InsertViewModel Insert
    {
      get { return insert; }
    }

    public PanViewModel Pan
    {
      get { return pan; }
    }

    public RoutingViewModel Routing
    {
      get { return routing; }
    }
    public PathPresetsViewModel PathPresets
    {
      get { return pathPresets; }
    }
    public QuickControlLabelsViewModel QuickControlLabelsViewModel
    {
      get { return quickControlLabels; }
    }

    public LedSwitchAssignerControlViewModel BayLock
    {
      get { return bayLock; }
    }

    public RouteFeedListViewModel FeedPoints
    {
      get { return feedPoints; }
    }

    public ValueDisplayStringViewModel CurrentParamDisplay
    {
      get { return currentParamDisplay; }
    }

    public BaySectionSelectorViewModel BaySectionSelector
    {
      get { return baySectionSelector; }
    }

    public PathRecallProtectIndicatorViewModel PathRecallProtectIndicators
    {
      get { return pathRecallProtectIndicators; }
    }

    public BoolLedStateViewModel PathRecallProtectOn
    {
      get { return pathRecallProtectOn; }
    }
    #endregion
    /// <summary>
    /// The quick control labels view model is stored as given and is not passed to AddChildren in
    /// this constructor.
    /// </summary>
    public ChannelDetailsViewModel(QuickControlLabelsViewModel quickControlLabelsViewModel)
    {
      // Kept local: only its PathPresets is stored, while Insert receives the whole presets view
      // model.
      var presetsViewModel = new ChannelDetailsPresetsViewModel();
      quickControlLabels = quickControlLabelsViewModel;
      // C# evaluates arguments left to right. Each field is therefore assigned before a later
      // argument in the same call uses it: eventListDisplay is set before the three event view
      // models receive it.
      AddChildren(presetsViewModel, selectedPath = new SelectedPathViewModel(),
        bayLock = new LedSwitchAssignerControlViewModel(), feedPoints = new RouteFeedListViewModel(),
        pathRouting = new SingleSubjectRoutingViewModel(new ServiceClientContextProvider(GetType().ToString()), GroupingMode.None),
        pathAutoRouting = new PathAutoRouting { Context = { RoutingPoint = autoRoutingPoint } },
        currentParamDisplay = new ValueDisplayStringViewModel(),
        baySectionSelector = new BaySectionSelectorViewModel(),
        eventListDisplay = new EventListDisplayViewModel("_CV_ELVDM"),
        faderStartEvents = new FaderStartEventsViewModel(eventListDisplay),
        afvEvents = new AfvEventsViewModel(eventListDisplay),
        pathEvents = new PathEventsViewModel(eventListDisplay),
        pathRecallProtectIndicators = new PathRecallProtectIndicatorViewModel(), pathRecallProtectOn = new BoolLedStateViewModel());
      // The handler depends on pathPresets, and pathPresets is assigned on the next line, after
      // this subscription.
      SelectedPath.SelectedPath.SelectedPathChanged += OnSelectedPathChanged;
      // Must be read before the second AddChildren, because almost every section there takes
      // PathPresets as a constructor argument; before this line the property returns null.
      pathPresets = presetsViewModel.PathPresets;
      // This batch uses objects from the first batch: pathEvents, faderStartEvents, afvEvents,
      // PathRouting, PathAutoRouting, FeedPoints, BayLock and SelectedPath. Moving it above the
      // first AddChildren would pass nulls.
      AddChildren(eyeconix = new EyeconixViewModel(PathPresets, pathEvents),
          dynamics1 = new DynamicsSectionViewModel(1, PathPresets) { PathRouting = PathRouting },
          dynamics2 = new DynamicsSectionViewModel(2, PathPresets) { PathRouting = PathRouting },
          eqFilters = new EQFiltersViewModel(PathPresets),
          fader = new FaderViewModel(PathPresets, faderStartEvents, afvEvents),
          input = new InputViewModel(PathPresets) { PathRouting = PathRouting },
          insert = new InsertViewModel(presetsViewModel) { PathRouting = PathRouting, PathAutoRouting = PathAutoRouting },
          pan = new PanViewModel(PathPresets),
          routing = new RoutingViewModel(SelectedPath, PathPresets, FeedPoints) { Lock = BayLock },
          delay = new DelayViewModel(PathPresets)
        );
      // Called in both directions, so cross loading is allowed from Values to AllValues and from
      // AllValues to Values.
      PresetUISectionDisplayUtils.AllowCrossLoading(PresetUISection.Values, PresetUISection.AllValues);
      PresetUISectionDisplayUtils.AllowCrossLoading(PresetUISection.AllValues, PresetUISection.Values);
    }
    /// <summary>
    /// Reads the new path from the master selected path. Routing gets that path's regularity and
    /// regular with 0 as the third argument, and the auto-routing context gets the path with 0.
    /// Presets and the three event view models receive the path itself.
    /// </summary>
    private void OnSelectedPathChanged(object sender, EventArgs e)
    {
      var newPath = SelectedPath.SelectedPath.SelectedPath;
      PathRouting.SetRoutingProperties(newPath.Regularity, newPath.Regular, 0);
      PathAutoRouting.Context.SetContext(newPath, 0);
      PathPresets.SetCurrentRegularityAndRegular(newPath);
      faderStartEvents.SetCurrentPath(newPath);
      afvEvents.SetCurrentPath(newPath);
      pathEvents.SetCurrentPath(newPath);
    }

    /// <summary>
    /// base.Load runs first, then the window-level controls are built. Each scope is disposed at
    /// the end of its using block, the extended ones before the outer one.
    /// </summary>
    public override void Load()
    {
      base.Load();
      using (var assignerScope = new AssignerScope
        {
          Regularity = Regularity,
          Regular = AssignerRegularityHelper.Min(Regularity)
        })
      {
        // Every child that is a SelectablePanelViewModel loads its selection components in the
        // "BayButtons." scope. Children of other types are skipped by OfType.
        using (var baySelectedPathScope = assignerScope.Extend("BayButtons."))
        {
          foreach (var sectionPanelViewModel in Children.OfType<SelectablePanelViewModel>())
          {
            sectionPanelViewModel.LoadSelectionComponents(baySelectedPathScope);
          }
          baySelectedPathScope.BuildAssignerControl(PathRecallProtectIndicators, "PathRecallProtectIndicators");
          baySelectedPathScope.BuildAssignerControl(PathRecallProtectOn, "PathRecallProtectOn");
        }
        // The assigner names differ from the property names here: BayLock is built as
        // "BayLockButton" and CurrentParamDisplay as "ParamDisplay".
        assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
        {
          { BayLock, "BayLockButton" },
          { FeedPoints, "FeedPoints" },
          { CurrentParamDisplay , "ParamDisplay"}
      });

        // Auto routing is loaded in the outer scope, without the "BayButtons." or "EventManager."
        // extension.
        assignerScope.Load(PathAutoRouting);
        // The event list display is built before the three event view models load in the same
        // "EventManager." scope. Those three view models were all constructed with this same
        // display.
        using (var eventListDisplayScope = assignerScope.Extend("EventManager."))
        {
          eventListDisplayScope.BuildAssignerControl(eventListDisplay, "EventListDisplay");
          faderStartEvents.LoadInScope(eventListDisplayScope);
          afvEvents.LoadInScope(eventListDisplayScope);
          pathEvents.LoadInScope(eventListDisplayScope);
        }
      }

    }
    /// <summary>
    /// An explicit interface implementation, so it can only be called through an
    /// IMakesInitialAssignments reference. It assigns the "GlobalBayControls" control group to the
    /// "GlobalBayFunctions" function group, both Regularity2 with arguments 1 and 0.
    /// </summary>
    void IMakesInitialAssignments.MakeInitialAssignments()
    {
      Singleton<GroupManager>.Instance.Assign(new ControlGroupId("GlobalBayControls", AssignerRegularity.Regularity2, 1, 0),
new FunctionGroupId("GlobalBayFunctions", AssignerRegularity.Regularity2, 1, 0));
    }
  }
}
