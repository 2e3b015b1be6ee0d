/*
 * Holds one tablet connection row for display and forwards menu choices for it. NewOptionSelected
 * calls the delegate given at construction with the stored connection data and the chosen item.
 * Equality and hashing cover the delegate and every displayed field, so two rows match only when
 * all of these match.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.NetworkTypes.TabletBridge;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Connectivity
{
  public class TabletConnectionViewModel : ContainerViewModel
  {
    private string _name;
    private string _endpoint;
    private string _mode;
    private string _port;
    private TabletConnectionStatus _status;
    private TabletConnectionData _connInfo;

    private readonly ConnectionAutoritiyUpdateDelegate _onUpdatedDelegate;

    public delegate void ConnectionAutoritiyUpdateDelegate (
      TabletConnectionData connData,
      AuxSelectionMenuItem selection);


    public TabletConnectionViewModel (ConnectionAutoritiyUpdateDelegate onUpdatedDelegate)
    {
      _onUpdatedDelegate = onUpdatedDelegate;
    }

    public override int GetHashCode ()
    {
      unchecked
      {
        // Fields are folded in order by multiplying by 397 and XOR-ing, inside unchecked so that
        // overflow wraps. Example: with every reference null and Status as 2, the hash stays 0,
        // becomes 2 at the Status step and ends at 794 after the ConnInfo step.
        var hashCode = _onUpdatedDelegate != null ? _onUpdatedDelegate.GetHashCode () : 0;
        hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode () : 0);
        hashCode = (hashCode * 397) ^ (Endpoint != null ? Endpoint.GetHashCode () : 0);
        hashCode = (hashCode * 397) ^ (Mode != null ? Mode.GetHashCode () : 0);
        hashCode = (hashCode * 397) ^ (Port != null ? Port.GetHashCode () : 0);
        hashCode = (hashCode * 397) ^ (int) Status;
        hashCode = (hashCode * 397) ^ (ConnInfo != null ? ConnInfo.GetHashCode () : 0);
        return hashCode;
      }
    }

    public string Name
    {
      get { return _name; }
      set { _name = value; }
    }

    public string Endpoint
    {
      get { return _endpoint; }
      set { _endpoint = value; }
    }

    public string Mode
    {
      get { return _mode; }
      set { _mode = value; }
    }

    public string Port
    {
      get { return _port; }
      set { _port = value; }
    }

    public TabletConnectionStatus Status
    {
      get { return _status; }
      set { _status = value; }
    }

    public TabletConnectionData ConnInfo
    {
      get { return _connInfo; }
      set { _connInfo = value; }
    }

    public void NewOptionSelected (AuxSelectionMenuItem selection)
    {
      // Does nothing when no delegate was given.
      _onUpdatedDelegate?.Invoke (ConnInfo, selection);
    }

    public override bool Equals (object other)
    {
      if (ReferenceEquals (null, other)) return false;
      if (ReferenceEquals (this, other)) return true;
      // Requires the exact same runtime type, so a derived instance never equals a base one.
      if (other.GetType () != GetType ()) return false;
      return Equals ((TabletConnectionViewModel) other);
    }

    protected bool Equals (TabletConnectionViewModel other)
    {
      // Delegates compare equal when they share target and method, so rows built from the same
      // list's UpdateMenuSelection agree on that part.
      return Equals (_onUpdatedDelegate, other._onUpdatedDelegate) && string.Equals (Name, other.Name) && string.Equals (Endpoint, other.Endpoint) && string.Equals (Mode, other.Mode) && string.Equals (Port, other.Port) && Status == other.Status && Equals (ConnInfo, other.ConnInfo);
    }
  }
}
