/*
 * Gathers validated nodes for the given addresses through the builder's ListAspect and hands them
 * to the base class for flattening.
 */
using System;
using System.Collections.Generic;

using static System.FormattableString;

using PRIRORA.IONet;

namespace RoutingEngine
{
    internal sealed class AssistantLayoutPaneEditor : ProcessSerializerPaneEditor
    {
        public AssistantLayoutPaneEditor(GroupEditorPaneEditor builder, IEnumerable<Address> addresses)
            : base(builder.ListAspect(addresses))
        {
        }
    }
}
