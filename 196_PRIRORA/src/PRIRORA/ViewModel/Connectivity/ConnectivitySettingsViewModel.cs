/*
 * Exposes connectivity settings to the UI as one lazily created shared instance. Load binds two
 * assigner controls by name, one for the connectivity mode and one for whether a connection is
 * active, and subscribes to the current physical model. Each handler stores a flag and then raises
 * change notifications itself, because the property setters raise none. The two combined
 * properties are derived from both flags, so both handlers notify them too.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.RalneRen.Platform.SettingsViewer;

namespace PRIRORA.ViewModel.Connectivity
{
  public class ConnectivitySettingsViewModel : ContainerViewModel
  {
    private EventAssignerControl ConnectivitySettings;
    private EventAssignerControl _connectivityActive;
    private bool _MainSurfaceMode = false;
    private bool _connectionActive = false;
    private bool _liveExpanderConnectivityMode = false;

    private ConnectivitySettingsViewModel () {}

    /// <summary>
    /// Created on first access of Instance, and the private constructor keeps this the only
    /// instance.
    /// </summary>
    private static readonly Lazy<ConnectivitySettingsViewModel> s_lazy =
      new Lazy<ConnectivitySettingsViewModel> (() => new ConnectivitySettingsViewModel ());

    public static ConnectivitySettingsViewModel Instance => s_lazy.Value;

    public override void Load ()
    {
      base.Load ();

      // Guards against a second Load, which would build, subscribe and assign both controls again.
      if (ConnectivitySettings != null)
        throw new InvalidOperationException (GetType () + " has already been loaded");

      ConnectivitySettings = new EventAssignerControl (
        "UiConnModeCtrl", AssignerRegularity.ProcessAssignerControl, 0, 0);
      ConnectivitySettings.DisplayChanged += OnConnectivityMode;

      AssignerLib.Assigner.TheAssigner.AssignByName (
        ConnectivitySettings, "ConnectivityMode", AssignerRegularity.Global, 0, 0,
        AssignerFunctionLocation.AssignmentAndSubscription);

      _connectivityActive = new EventAssignerControl (
        "UiConnActiveCtrl", AssignerRegularity.ProcessAssignerControl, 0, 0);
      _connectivityActive.DisplayChanged += OnConnectionActive;

      AssignerLib.Assigner.TheAssigner.AssignByName (
        _connectivityActive, "ConnectionActive", AssignerRegularity.Global, 0, 0,
        AssignerFunctionLocation.AssignmentAndSubscription);


      PhysicalModelSettingViewer.TheSettingsViewer
                                .CurrentPhysicalModelViewer.ValueChanged +=
        OnOperationalModeUpdated;
      // Called once by hand so LiveExpanderConnectivityMode reflects the current model before any
      // change event arrives.
      OnOperationalModeUpdated (this, new EventArgs ());
    }

    private void OnOperationalModeUpdated (object sender, System.EventArgs e)
    {
      // True only when the current physical model is Leveler.
      LiveExpanderConnectivityMode = (PhysicalModelSettingViewer.TheSettingsViewer
                                                                .CurrentPhysicalModelViewer
                                                                .GetValue ()
                                      == PhysicalModel.Leveler);
      OnPropertyChanged ("LiveExpanderConnectivityMode");
    }

    private void OnConnectionActive (
      object sender, ValueEventArgs e)
    {
      // Arguments of any other type are ignored and leave ConnectionActive unchanged.
      if (e is BoolValueEventArgs)
      {
        ConnectionActive = (e as BoolValueEventArgs).BoolValue;
        OnPropertyChanged ("ConnectionActive");
        OnPropertyChanged ("ConnectedAsMainSurface");
        OnPropertyChanged ("ConnectedAsRemoteSurface");
      }
    }

    private void OnConnectivityMode (
      object sender, ValueEventArgs e)
    {
      if (e is EnumValueEventArgs<ConnectivityMode>)
      {
        // Any mode other than SpinnerOnAndEngineControlledManageSpinners makes MainSurfaceMode
        // false, and the surface then counts as remote.
        MainSurfaceMode = (e as EnumValueEventArgs<ConnectivityMode>).EnumValue
                                                                    .Equals (
                                                                      ConnectivityMode.SpinnerOnAndEngineControlledManageSpinners);
        OnPropertyChanged ("MainSurfaceMode");
        OnPropertyChanged ("ConnectedAsMainSurface");
        OnPropertyChanged ("ConnectedAsRemoteSurface");
      }
    }

    public bool MainSurfaceMode
    {
      get { return _MainSurfaceMode; }
      set { _MainSurfaceMode = value; }
    }

    public bool ConnectionActive
    {
      get { return _connectionActive; }
      set { _connectionActive = value; }
    }

    /// <summary>
    /// Example: MainSurfaceMode true and ConnectionActive true give main surface. MainSurfaceMode
    /// false and ConnectionActive true give remote. With ConnectionActive false, both are false.
    /// </summary>
    public bool ConnectedAsMainSurface => MainSurfaceMode && ConnectionActive;

    public bool ConnectedAsRemoteSurface => MainSurfaceMode == false && ConnectionActive;

    /// <summary>
    /// True only when neither development mode nor embedded setup menus are on. IsEmbeddedConsole
    /// is true whenever the embedded menus are shown.
    /// </summary>
    public bool IsLaptop
      => !PRIRORA.UtilsLib.ProcessUtil.IsInDevelopmentMode && !TempestUtils.ProcessUtil.ShowEmbeddedSetupMenus;

    public bool IsEmbeddedConsole => PRIRORA.TempestUtils.ProcessUtil.ShowEmbeddedSetupMenus;

    public bool LiveExpanderConnectivityMode
    {
      get { return _liveExpanderConnectivityMode; }
      set { _liveExpanderConnectivityMode = value; }
    }
  }
}
