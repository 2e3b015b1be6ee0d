/*
 * On a managed dispose, drops the router and domains manager references. base.Dispose sits in
 * finally, so the base class always gets its call.
 */
using System;

using static System.FormattableString;

using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    internal partial class SolutionTreePaneEditor
    {
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    Router = null;
                    lastLock = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
