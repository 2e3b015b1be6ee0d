/*
 * Event arguments carrying one proxy client's details, fixed when the arguments are created.
 */
using System;

namespace PRIRORA.ProjectLib {
    public class ProxyClientEventArgs : EventArgs {
        private ProxyClientDetails clientDetails;

        public ProxyClientEventArgs(ProxyClientDetails pc) { Details = pc; }

        public ProxyClientDetails Details { get => clientDetails; private set => clientDetails = value; }
    }
}
