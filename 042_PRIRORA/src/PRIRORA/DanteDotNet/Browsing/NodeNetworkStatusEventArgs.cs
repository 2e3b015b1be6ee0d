/*
 * Event data pairing a network node with a NodeNetworkStatus, both fixed at construction. Unlike
 * DeviceStatusEventArgs, which names a device by a string, this carries the node object itself.
 */
using System;
using DanteFacade.Browsing;

namespace PRIRORA.DanteDotNet.Browsing
{
    public class NodeNetworkStatusEventArgs : EventArgs
    {
        private readonly NetworkNode _networkNode;
        private readonly NodeNetworkStatus _nodeNetworkStatus;

        public NodeNetworkStatusEventArgs(NetworkNode networkNode, NodeNetworkStatus nodeNetworkStatus)
        {
            _networkNode = networkNode;
            _nodeNetworkStatus = nodeNetworkStatus;
        }

        public NetworkNode NetworkNode => _networkNode;

        public NodeNetworkStatus NodeNetworkStatus => _nodeNetworkStatus;
    }
}
