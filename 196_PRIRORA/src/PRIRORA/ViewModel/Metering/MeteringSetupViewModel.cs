/*
 * Builds the metering setup screen's view model: four duration and ratio settings, plus one
 * meter-source selection group for each path category. The constructor creates a selection for
 * every category from that category's allowed MeterSources flags. Each selection then creates an
 * LED switch only for the sources it allows. LoadInScope must run after construction to bind
 * everything to assigner controls. The settings bind by fixed control names. Each selection binds
 * under the scope extended by its category's prefix, and names each switch "MeterSource" plus a
 * per-source suffix.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.Metering
{
  public sealed class MeteringSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
  {
    public enum PathCategory
    {
      Input,
      Aux,
      Bus,
      SoloChan,
      Talkback
    }

    public const MeterSources ValidMeterSources = MeterSources.Input | MeterSources.PostTrim | MeterSources.PreFader | MeterSources.PostProcessing;
    public const MeterSources TalkbackMeterSources = MeterSources.PostTrim | MeterSources.PreFader | MeterSources.PostProcessing;
    /// <summary>
    /// Display names passed to each selection, which appends " Meters"; for example, Bus becomes
    /// "Stem/Master Meters".
    /// </summary>
    private static readonly Dictionary<PathCategory, string> s_pathCategoryNames = new Dictionary<PathCategory, string>
    {
      { PathCategory.Input, "Input" },
      { PathCategory.Aux, "Aux" },
      { PathCategory.Bus, "Stem/Master" },
      { PathCategory.SoloChan, "Solo Channel" },
      { PathCategory.Talkback, "Talkback" }
    };
    /// <summary>
    /// Prefixes passed to AssignerScope.Extend in LoadInScope, so each category's switches are
    /// looked up under their own prefix.
    /// </summary>
    private static readonly Dictionary<PathCategory, string> s_pathControlNamePrefixes = new Dictionary<PathCategory, string>
    {
      { PathCategory.Input, "Chan" },
      { PathCategory.Aux, "Aux" },
      { PathCategory.Bus, "Bus" },
      { PathCategory.SoloChan, "SoloChan" },
      { PathCategory.Talkback, "Talkback" }
    };
    /// <summary>
    /// The keys of this table decide which selections exist. Every key must also appear in
    /// s_pathCategoryNames and s_pathControlNamePrefixes, or the constructor or LoadInScope throws
    /// KeyNotFoundException. Talkback alone omits Input, so its group gets three switches instead
    /// of four.
    /// </summary>
    private static readonly Dictionary<PathCategory, MeterSources> s_pathCategoryMeterSourceTypes = new Dictionary<PathCategory, MeterSources>
    {
      { PathCategory.Input, MeterSources.Input | MeterSources.PostTrim | MeterSources.PreFader | MeterSources.PostProcessing },
      { PathCategory.Aux, MeterSources.Input | MeterSources.PostTrim | MeterSources.PreFader | MeterSources.PostProcessing },
      { PathCategory.Bus, MeterSources.Input | MeterSources.PostTrim | MeterSources.PreFader | MeterSources.PostProcessing },
      { PathCategory.SoloChan, MeterSources.Input | MeterSources.PostTrim | MeterSources.PreFader | MeterSources.PostProcessing },
      { PathCategory.Talkback, MeterSources.PostTrim | MeterSources.PreFader | MeterSources.PostProcessing }
    };
    /// <summary>
    /// Keeps the category key with each selection so LoadInScope can find the matching control-name
    /// prefix.
    /// </summary>
    private readonly Dictionary<PathCategory, MeterSourceSelectionViewModel> m_pathTypeToSelection;
    private DisplayStringAndRealValueViewModel m_peakHoldDurationSeconds;
    private DisplayStringAndRealValueViewModel m_overloadDurationSeconds;
    private DisplayStringAndRealValueViewModel m_attackRatio;
    private DisplayStringAndRealValueViewModel m_releaseRatio;
    private ReadOnlyObservableCollection<MeterSourceSelectionViewModel> m_selections;

    public MeteringSetupViewModel()
    {
      // Pairs each category's display name with its allowed source flags, giving one selection per
      // category.
      m_pathTypeToSelection = s_pathCategoryMeterSourceTypes.ToDictionary(kvp => kvp.Key, kvp => new MeterSourceSelectionViewModel(s_pathCategoryNames[kvp.Key], kvp.Value));

      // Each property is assigned inside the AddChildren call, so it is set and registered as a
      // child in one step.
      AddChildren(PeakHoldDurationSeconds = new DisplayStringAndRealValueViewModel(),
                  OverloadDurationSeconds = new DisplayStringAndRealValueViewModel(),
                  AttackRatio = new DisplayStringAndRealValueViewModel(),
                  ReleaseRatio = new DisplayStringAndRealValueViewModel());
      // The ObservableCollection copies the selections and nothing else holds it, so the exposed
      // list is fixed after construction.
      AddChildren(Selections = new ReadOnlyObservableCollection<MeterSourceSelectionViewModel>(new ObservableCollection<MeterSourceSelectionViewModel>(m_pathTypeToSelection.Values)));
    }

    public DisplayStringAndRealValueViewModel PeakHoldDurationSeconds
    {
      get
      {
        return m_peakHoldDurationSeconds;
      }
      private set
      {
        m_peakHoldDurationSeconds = value;
      }
    }

    public DisplayStringAndRealValueViewModel OverloadDurationSeconds
    {
      get
      {
        return m_overloadDurationSeconds;
      }
      private set
      {
        m_overloadDurationSeconds = value;
      }
    }

    public DisplayStringAndRealValueViewModel AttackRatio
    {
      get
      {
        return m_attackRatio;
      }
      private set
      {
        m_attackRatio = value;
      }
    }

    public DisplayStringAndRealValueViewModel ReleaseRatio
    {
      get
      {
        return m_releaseRatio;
      }
      private set
      {
        m_releaseRatio = value;
      }
    }

    public ReadOnlyObservableCollection<MeterSourceSelectionViewModel> Selections
    {
      get
      {
        return m_selections;
      }
      private set
      {
        m_selections = value;
      }
    }

    /// <summary>
    /// Each setting binds to a value control and a text control, for example "PeakHoldDuration" and
    /// "PeakHoldDurationText".
    /// </summary>
    public void LoadInScope(AssignerScope assignerScope)
    {
      PeakHoldDurationSeconds.LoadInScope(assignerScope,
                                          "PeakHoldDuration",
                                          "PeakHoldDurationText");
      OverloadDurationSeconds.LoadInScope(assignerScope,
                                          "OverloadDuration",
                                          "OverloadDurationText");
      AttackRatio.LoadInScope(assignerScope,
                              "AttackRatio",
                              "AttackRatioText");
      ReleaseRatio.LoadInScope(assignerScope,
                               "ReleaseRatio",
                               "ReleaseRatioText");
      // Input's selection, for example, is loaded in assignerScope.Extend("Chan").
      foreach (var kvp in m_pathTypeToSelection)
      {
        var prefix = s_pathControlNamePrefixes[kvp.Key];
        kvp.Value.LoadInScope(assignerScope.Extend(prefix));
      }
    }
  }

  /// <summary>
  /// One category's group of meter-source switches, named for the UI and holding one switch per
  /// allowed source.
  /// </summary>
  public sealed class MeterSourceSelectionViewModel : ContainerViewModel, ILoadsInAssignerScope
  {
    /// <summary>
    /// Forms the control name as "MeterSource" plus a suffix; PostTrim, for example, gives
    /// "MeterSourcePostTrimCtrl". Every source a category allows needs an entry here, or
    /// LoadInScope throws.
    /// </summary>
    private static readonly Dictionary<MeterSources, string> s_controlNameSuffixes = new Dictionary<MeterSources, string>
    {
      { MeterSources.Input, "InputCtrl" },
      { MeterSources.PostTrim, "PostTrimCtrl" },
      { MeterSources.PreFader, "PreFaderCtrl" },
      { MeterSources.PostProcessing, "PostProcCtrl" }
    };
    /// <summary>
    /// Keyed by every non-None MeterSources value. The value is null where the category does not
    /// allow that source, so every source keeps a key.
    /// </summary>
    private readonly Dictionary<MeterSources, LedSwitchAssignerControlViewModel> m_validSelections;
    private string m_name;
    private ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel> m_options;

    public MeterSourceSelectionViewModel(string name, MeterSources meterSources)
    {
      Name = name + " Meters";
      // For Talkback's flags, Input maps to null while PostTrim, PreFader and PostProcessing each
      // get a new switch.
      m_validSelections = ValidMeterSources.ToDictionary(x => x, x => meterSources.HasFlag(x) ? new LedSwitchAssignerControlViewModel() : null);
      // WhereNotNull drops the disallowed entries, so Options holds only real switches: three for
      // Talkback.
      AddChildren(Options = new ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel>(new ObservableCollection<LedSwitchAssignerControlViewModel>(m_validSelections.Values.WhereNotNull())));
    }

    private static IEnumerable<MeterSources> ValidMeterSources
    {
      get
      {
        return Enum.GetValues(typeof(MeterSources)).Cast<MeterSources>().Where(x => x != MeterSources.None);
      }
    }

    public string Name
    {
      get
      {
        return m_name;
      }
      private set
      {
        m_name = value;
      }
    }

    public ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel> Options
    {
      get
      {
        return m_options;
      }
      private set
      {
        m_options = value;
      }
    }

    public void LoadInScope(AssignerScope assignerScope)
    {
      // Null entries are skipped because those sources have no switch to bind.
      foreach (var selectionPair in m_validSelections.Where(x => x.Value != null))
      {
        selectionPair.Value.BuildAssignerControl(assignerScope, "MeterSource" + s_controlNameSuffixes[selectionPair.Key]);
      }
    }
  }
}
