/*
 * Turns connection data received through the assigner into one ClientConnectionStatus for display.
 * HandleDisplay passes on only ConnectionDataValueEventArgs. HandlePrepare recomputes from a
 * fresh, default-constructed argument.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.Connectivity
{
  public class ConnectivityStatusViewModel : AssignerControlViewModel, IHasConnectionStatus
  {
    private ClientConnectionStatusViewModel _currentConnectionStatus
      = new ClientConnectionStatusViewModel ();

    public ConnectivityStatusViewModel ()
    {}

    public ClientConnectionStatusViewModel CurrentConnectionStatus
    {
      get { return _currentConnectionStatus; }
      set
      {
        _currentConnectionStatus = value;
        OnPropertyChanged ("CurrentConnectionStatus");
      }
    }

    /// <summary>
    /// Counts connections whose ClientStatus is Applying and those that are Removing. Any Applying
    /// connection makes the result Good; otherwise any Removing connection makes it Bad; otherwise
    /// the result is NoConnection. Example: Applying, Removing and null give Good.
    /// </summary>
    private void UpdateConnectionStatusList (ConnectionDataValueEventArgs connectivityData)
    {
      var noOkConnectionsCount = 0;
      var noProblemsConnectionsCount = 0;

      PriroraAssert.Assert (connectivityData != null);

      foreach (var connection in connectivityData.Connections)
      {
        // Null entries are skipped and affect neither count.
        if (connection == null) continue;

        var connection1 = connection;
        noOkConnectionsCount += connection1.ClientStatus == ClientConnectionStatus.Applying ? 1 : 0;
        noProblemsConnectionsCount +=
          connection1.ClientStatus == ClientConnectionStatus.Removing ? 1 : 0;
      }

      // The counts are finished before this call, so only the status change itself is handed to
      // UpdateUI as a closure over fixed values.
      UpdateUI (
        () =>
        {
          if (noOkConnectionsCount > 0)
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
        }, false);
    }

    protected override void HandleDisplay (ValueEventArgs e)
    {
      if (e is ConnectionDataValueEventArgs)
        UpdateConnectionStatusList (e as ConnectionDataValueEventArgs);
    }

    protected override void HandlePrepare (PrepareEventArgs e)
    {
      UpdateConnectionStatusList (new ConnectionDataValueEventArgs ());
    }
  }
}
