/*
 * Adapts a Domain to NavigatePartition by way of its address, so ListAspect can pass it as a
 * selector over nested domains.
 */
using System;

using static System.FormattableString;

using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Permissions;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    internal partial class SolutionTreePaneEditor
    {
        private TreeNodeStackPaneEditor TestResource(Domain d)
        {
            return NavigatePartition(d.Address);
        }
    }
}
