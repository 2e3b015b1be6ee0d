/*
 * Collects validated nodes for the addresses from the builder's ListAspect and passes them to the
 * base class.
 */
using System.Collections.Generic;

using PRIRORA.IONet;

namespace RoutingEngine
{
    internal sealed class ReferenceManagerPaneEditor : ProcessSerializerPaneEditor
    {
        public ReferenceManagerPaneEditor(PluginTreePaneEditor builder, IEnumerable<Address> addresses)
            : base(builder.ListAspect(addresses))
        {
        }
    }
}
