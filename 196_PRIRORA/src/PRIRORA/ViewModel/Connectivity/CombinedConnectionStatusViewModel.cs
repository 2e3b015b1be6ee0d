/*
 * Merges several client connection statuses into one. The constructor subscribes to each source's
 * PropertyChanged and recomputes at once, and any later change in any source recomputes the
 * combined value. Good wins over Bad, and Bad wins over everything else, which becomes
 * NoConnection.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.Connectivity
{
  public class CombinedConnectionStatusViewModel : IHasConnectionStatus
  {
    private readonly ClientConnectionStatusViewModel [] _clientStatusesToCombine;

    private ClientConnectionStatusViewModel _currentConnectionStatus
      = new ClientConnectionStatusViewModel ();

    public CombinedConnectionStatusViewModel (params ClientConnectionStatusViewModel [] clientConnectionStatusVms)
    {
      _clientStatusesToCombine = clientConnectionStatusVms;

      foreach (var statusToAdd in clientConnectionStatusVms)
      {
        statusToAdd.PropertyChanged += AddStatus;
      }

      UpdateConnectionStatusList ();
    }

    public ClientConnectionStatusViewModel CurrentConnectionStatus
    {
      get { return _currentConnectionStatus; }
      set { _currentConnectionStatus = value; }
    }

    private void AddStatus (object sender, System.EventArgs e) { UpdateConnectionStatusList (); }

    /// <summary>
    /// Resets the combined value to NoConnection, then scans every source. Example: sources Bad,
    /// Good and NoConnection give Good. Bad and NoConnection give Bad. An empty source array gives
    /// NoConnection.
    /// </summary>
    private void UpdateConnectionStatusList ()
    {
      CurrentConnectionStatus.Value = ClientConnectionStatus.NoConnection;

      var isAnyStatusBad = false;
      var isAnyStatusGood = false;

      foreach (var clientConnectionStatusViewModel in _clientStatusesToCombine)
      {
        var status = clientConnectionStatusViewModel.Value;
        isAnyStatusGood |= status == ClientConnectionStatus.Good;
        isAnyStatusBad |= status == ClientConnectionStatus.Bad;
      }

      if (isAnyStatusGood)
      {
        CurrentConnectionStatus.Value = ClientConnectionStatus.Good;
      }
      else if (isAnyStatusBad)
      {
        CurrentConnectionStatus.Value = ClientConnectionStatus.Bad;
      }
    }
  }
}
