/*
 * Builds the strip side bar as a single shared instance: the constructor asserts no instance
 * exists yet, stores itself in the static Instance, then creates every child control and registers
 * it with AddChildren. Load runs the base load, then opens one assigner scope for the whole bar.
 * Within it, the summary meter is loaded under a prefix, the scoped children are loaded, and four
 * switches are bound by name. The scope is disposed once these steps finish.
 */
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips.DynamicAutomation;
using PRIRORA.ChannelView.ViewModels.Broadcast.Meters;
using PRIRORA.ChannelView.ViewModels.Common;
using PRIRORA.ChannelView.ViewModels.Common.UserKeys;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.ChannelCopy;
using System.Collections.Generic;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
  public class StripsSideBarViewModel : ContainerViewModel
  {
    private readonly StripMeterViewModel summaryMeter;

    private readonly BusNavigationViewModel busNavigation;

    private readonly PathListLinkingAndCopyingViewModel pathListLinking;

    private readonly LedSwitchAssignerControlViewModel spill;

    private readonly LedSwitchAssignerControlViewModel soloClear;

    private readonly LedSwitchAssignerControlViewModel view;

    private readonly LedSwitchAssignerControlViewModel link;

    private readonly LedSwitchAssignerControlViewModel linkAll;

    private readonly LedSwitchAssignerControlViewModel protectAll;

    private readonly LedSwitchAssignerControlViewModel buttonVM;

    private readonly BankSelectorViewModel bankSelector;

    private readonly MonitorViewModel monitor;

    /// <summary>
    /// Has a public setter; a value set later is not added as a child, because the setter only
    /// stores the field.
    /// </summary>
    private DawControlViewModel dawControlViewModel;

    /// <summary>
    /// Like DawControlViewModel, a value set after construction is stored but not registered with
    /// AddChildren.
    /// </summary>
    private UserKeyButtonsViewModel userKeyControls;

    private readonly DynamicAutomationPanelViewModel dynamicAutomation;

    /// <summary>
    /// Shared by every caller through Instance and set only in the constructor.
    /// </summary>
    private static StripsSideBarViewModel instance;

    public StripsSideBarViewModel()
    {
      // Instance is set before any child is built, so code reading Instance while the children are
      // being constructed sees a side bar whose controls are not yet assigned.
      PriroraAssert.Assert(StripsSideBarViewModel.Instance == null);
      StripsSideBarViewModel.Instance = this;

      // Each field or property is assigned inside the argument list, so the stored instance and
      // the registered child are the same object. The bus navigation and bank selector get fixed
      // constructor arguments here.
      this.AddChildren(
        this.link = new LedSwitchAssignerControlViewModel(),
        this.linkAll = new LedSwitchAssignerControlViewModel(),
        this.protectAll = new LedSwitchAssignerControlViewModel(),
        this.buttonVM = new LedSwitchAssignerControlViewModel(),
        this.summaryMeter = new StripMeterViewModel(),
        this.busNavigation = new BusNavigationViewModel(
          new[]
          {
            new BusPageSetViewModel(8, 8, false)
          },
          10000),
        this.pathListLinking = new PathListLinkingAndCopyingViewModel(),
        this.spill = new LedSwitchAssignerControlViewModel(),
        this.soloClear = new LedSwitchAssignerControlViewModel(),
        this.view = new LedSwitchAssignerControlViewModel(),
        this.bankSelector = new BankSelectorViewModel(15, 5, 4, 4),
        this.monitor = new MonitorViewModel(),
        this.DawControlViewModel = new DawControlViewModel(),
        this.dynamicAutomation = new DynamicAutomationPanelViewModel(),
        this.UserKeyControls = new UserKeyButtonsViewModel());
    }

    #region public properties.

    public StripMeterViewModel SummaryMeter
    {
      get { return this.summaryMeter; }
    }

    public BusNavigationViewModel BusNavigation
    {
      get
      {
        return this.busNavigation;
      }
    }

    public PathListLinkingAndCopyingViewModel PathListLinking
    {
      get { return this.pathListLinking; }
    }

    public LedSwitchAssignerControlViewModel Spill
    {
      get { return this.spill; }
    }

    public LedSwitchAssignerControlViewModel SoloClear
    {
      get { return this.soloClear; }
    }

    public LedSwitchAssignerControlViewModel View
    {
      get { return this.view; }
    }

    public LedSwitchAssignerControlViewModel Link
    {
      get { return this.link; }
    }

    public LedSwitchAssignerControlViewModel LinkAll
    {
      get { return this.linkAll; }
    }

    public LedSwitchAssignerControlViewModel ProtectAll
    {
      get { return this.protectAll; }
    }

    public LedSwitchAssignerControlViewModel ButtonVM
    {
      get { return this.buttonVM; }
    }

    public BankSelectorViewModel BankSelector
    {
      get { return this.bankSelector; }
    }

    public MonitorViewModel Monitor
    {
      get { return this.monitor; }
    }

    public DawControlViewModel DawControlViewModel
    {
      get { return this.dawControlViewModel; }

      set { this.dawControlViewModel = value; }
    }

    public UserKeyButtonsViewModel UserKeyControls
    {
      get { return this.userKeyControls; }

      set { this.userKeyControls = value; }
    }

    public DynamicAutomationPanelViewModel DynamicAutomation
    {
      get { return this.dynamicAutomation; }
    }

    #endregion public properties.

    /// <summary>
    /// Holds the most recently constructed side bar; there is no public way to clear or replace it.
    /// </summary>
    public static StripsSideBarViewModel Instance
    {
      get
      {
        return StripsSideBarViewModel.instance;
      }

      private set
      {
        StripsSideBarViewModel.instance = value;
      }
    }

    public override void Load()
    {
      base.Load();
      // Every control in this side bar is assigned under MasterFaderPath. The scope is disposed when
      // loading ends.
      using(var assignerScope = new AssignerScope { Regularity = AssignerRegularity.MasterFaderPath })
      {
        // The summary meter's controls are looked up under the "SummaryMeterDisplayControls."
        // prefix, not directly in the side bar scope.
        this.SummaryMeter.LoadInScope(assignerScope.Extend("SummaryMeterDisplayControls."));
        this.LoadAllScopedChildren(assignerScope);
        // These four switches are bound by the names paired with them, which must match the
        // scope's names exactly, including their letter case.
        assignerScope.BuildAssignerControls(
          new Dictionary<IBuildsAssignerControl, string>
          {
            { this.Spill, "SpillButton" },
            { this.SoloClear, "SoloClearButton" },
            { this.View, "ViewButton" },
            { this.ProtectAll, "ProtectAllbutton" }
          });
      }
    }
  }
}
