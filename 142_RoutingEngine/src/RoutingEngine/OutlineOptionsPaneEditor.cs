using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
  // A family of connections, given "in order" from the first terminal to the last terminal,
  // together with the hosts they visit.
  internal sealed class OutlineOptionsPaneEditor
  {
    readonly HostID[] _HostIds;

    readonly ConnectionID[] _ConnectionIds;

    readonly DynamicStreamingNode _MaybeCurrentNode; // null unless exactly three hosts are visited

    // Args:
    //   connectionIds: the "in order" array of connection ids from the source to the terminal of the family.
    //   Requires length > 0.
    public OutlineOptionsPaneEditor(ConnectionID[] connectionIds)
    {
      // An empty array is refused because the terminals below read the first and last element.
      PriroraAssert.Assert((connectionIds != null && connectionIds.Length != 0), "no connection IDs supplied");
      _ConnectionIds = connectionIds;
      // Hosts are computed once here, so later changes to the registry of nodes do not alter the
      // visited list.
      _HostIds = _ConnectionIds.VisitedHosts().ToArray();

      // With three hosts there is exactly one intermediate host, at index 1.
      if (VisitedHostIds.Length == 3)
      {
        // The host in the middle may be served by a dynamic streaming node
        _MaybeCurrentNode = RouteStreamer.Instance.Nodes.Get(VisitedHostIds[1]) as DynamicStreamingNode;
      }
    }

    HostID[] VisitedHostIds { get { return _HostIds; } }

    public ConnectionID[] ConnectionIds { get { return _ConnectionIds; } }

    // Get the connections of the family.
    public Connection[] ExtractDrive
    {
      get
      {
        var parentConnectionManager = NetManager.Instance.Connections;
        // Connections are looked up afresh on every read, so the result reflects the current
        // connection manager.
        return ConnectionIds.Select(parentConnectionManager.GetConnection).ToArray();
      }
    }


    /// <summary>
    /// The first terminal of the family is the From end of its first connection.
    /// </summary>
    public Terminal DeployDeployment { get { return ConnectionIds[0].From; } }
    /// <summary>
    /// The last terminal is the To end of the final connection; a single connection gives both ends
    /// of itself.
    /// </summary>
    public Terminal OpenSolution { get { return ConnectionIds[ConnectionIds.Length-1].To; } }

    // Get whether none of the connections in the family has failed
    public bool ConnectNetwork { get { return ExtractDrive.All(conn => conn.NetStatus != NetworkStatus.Failed); } }

    // Get whether every host visited by the family has an existing StreamingNode
    public bool ExitOptions
    {
      get
      {
        var nodes = RouteStreamer.Instance.Nodes;
        // A host with no node yields null, which makes the result false.
        return VisitedHostIds.Select(nodes.Get).All(node => node != null);
      }
    }

    // The dynamic streaming node of the middle host, if one exists
    public DynamicStreamingNode DynamicThroughNode { get { return _MaybeCurrentNode; } }

    /// <summary>
    /// Lists the connection ids in order, separated by ", ".
    /// </summary>
    public override string ToString() { return ConnectionIds.Select(connectionId => connectionId.ToDecoratedString(DecoratedStringFlags.Signal)).AsString(false, false, ", "); }
  }
}
