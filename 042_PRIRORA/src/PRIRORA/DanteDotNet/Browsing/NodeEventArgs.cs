/*
 * Event data carrying the single network node an event concerns, fixed at construction and read
 * through Node.
 */
using System;
using DanteFacade.Browsing;

namespace PRIRORA.DanteDotNet.Browsing
{
    public class NodeEventArgs : EventArgs
    {
        private readonly NetworkNode _node;

        public NodeEventArgs(NetworkNode node)
        {
            _node = node;
        }

        public NetworkNode Node => _node;
    }
}
