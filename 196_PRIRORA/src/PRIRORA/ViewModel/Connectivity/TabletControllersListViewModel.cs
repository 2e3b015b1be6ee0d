/*
 * Rebuilds the list of tablet connections each time the assigner shows new tablet data and
 * condenses those statuses into one ClientConnectionStatus. Each row carries UpdateMenuSelection
 * as its callback. A menu choice on a row therefore sends a tablet command through the shared
 * input control and marks the chosen aux in the menu's options.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.NetworkTypes.TabletBridge;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Connectivity
{
  public class TabletControllersListViewModel : AssignerControlViewModel, IHasConnectionStatus
  {
    private ObservableCollection<TabletConnectionViewModel> _tabletConnections;
    /// <summary>
    /// Static and shared by all instances. Each constructor replaces it with a fresh control bound
    /// to ControllersInput.
    /// </summary>
    private static ControllerConnectivityInputViewModel _menuActioningControl;

    private ClientConnectionStatusViewModel _currentConnectionStatus
      = new ClientConnectionStatusViewModel ();

    private ICommand _selectionChanged;

    public TabletControllersListViewModel ()
    {
      _tabletConnections = null;
      AddChildren (new UIFramework.ViewModel [] {MenuActioningControl = new ControllerConnectivityInputViewModel ()});
      // Bound right after creation so the input control can send at once. Without a bound control,
      // its command does nothing.
      MenuActioningControl.BuildAssignerControl (new AssignerScope { Regularity = AssignerRegularity.ProcessAssignerControl, Regular = 0 }, "ControllersInput");
   }

    public static ControllerConnectivityInputViewModel MenuActioningControl
    {
      get { return _menuActioningControl; }
      private set { _menuActioningControl = value; }
    }

    public ClientConnectionStatusViewModel CurrentConnectionStatus
    {
      get { return _currentConnectionStatus; }
      set
      {
        _currentConnectionStatus = value;
        OnPropertyChanged ("CurrentConnectionStatus");
      }
    }

    public ObservableCollection<TabletConnectionViewModel> TabletConnections
    {
      get { return _tabletConnections; }
      set
      {
        _tabletConnections = value;
        OnPropertyChanged ("TabletConnections");
      }
    }

    /// <summary>
    /// Depends on TabletConnectionsMenuViewModel having been constructed, because AuxOptions is set
    /// only there.
    /// </summary>
    public void UpdateMenuSelection (
      TabletConnectionData connData, AuxSelectionMenuItem selectedOption)
    {
      MenuActioningControl.InputCommand.Execute (
        new TabletCommandValueEventArgs (
          connData, selectedOption.Regularity, selectedOption.Regular, selectedOption.Command));

      TabletConnectionsMenuViewModel.AuxOptions.NewAuxSelected (
        new RegularAndRegularity (selectedOption.Regularity, selectedOption.Regular));
    }

    public ICommand SelectionChanged
    {
      get { return _selectionChanged; }
      protected set { _selectionChanged = value; }
    }

    protected override void HandleDisplay (ValueEventArgs e)
    {
      var deviceList = e as TabletDataValueEventArgs;

      // Other argument types leave the list and status untouched.
      if (deviceList == null) return;

      var tabletDatalist = deviceList.Connections;

      var updateList = new ObservableCollection<TabletConnectionViewModel> ();

      int noOkConnectionsCount = 0;
      int noProblemsConnectionsCount = 0;

      foreach (var tabletData in tabletDatalist)
      {
        if (tabletData == null)
          continue;

        // Port is always empty. Status is the client-side status, which also feeds the counts
        // below.
        updateList.Add (
          new TabletConnectionViewModel (UpdateMenuSelection)
          {
            Name = tabletData.EndpointMachineName,
            Endpoint = tabletData.TabletIpAddress,
            Status = tabletData.ClientStatus, //Note, this is not the server status, but the client
            Mode = tabletData.StatusMessage,
            Port = "",
            ConnInfo = tabletData
          });

        noOkConnectionsCount += tabletData.ClientStatus == TabletConnectionStatus.ConfigSent ? 1 : 0;
        noProblemsConnectionsCount +=
          tabletData.ClientStatus == TabletConnectionStatus.TimedOut ? 1 : 0;
      }

      // Any ConfigSent tablet gives Good; otherwise any TimedOut tablet gives Bad; otherwise the
      // result is NoConnection. Example: TimedOut and ConfigSent give Good. An empty or all-null
      // list gives NoConnection.
      if (noOkConnectionsCount > 0 )
      {
        CurrentConnectionStatus.Value = ClientConnectionStatus.Good;
      }
      else if (noProblemsConnectionsCount > 0)
      {
        CurrentConnectionStatus.Value = ClientConnectionStatus.Bad;
      }
      else
      {
        CurrentConnectionStatus.Value = ClientConnectionStatus.NoConnection;
      }

      // The whole collection is replaced rather than edited, so bound views receive one change
      // notification with the new rows.
      TabletConnections = updateList;
    }
  }
}
