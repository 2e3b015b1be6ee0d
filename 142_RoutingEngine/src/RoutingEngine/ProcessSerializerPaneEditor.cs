/*
 * Holds validated nodes two ways: grouped per requested address, and as one flat list of
 * component-level nodes. Both are built once in the constructor.
 */
using System.Collections.Generic;
using System.Linq;

namespace RoutingEngine
{
    internal abstract class ProcessSerializerPaneEditor
    {
        protected ProcessSerializerPaneEditor(IEnumerable<TreeNodeStackPaneEditor[]> results)
        {
            // ToArray enumerates results once here, so any deferred work in the sequence runs
            // during construction.
            this.Addresses = results.ToArray();
            this.FlattenedAddresses = this.Addresses.SelectMany(a => a).Where(node => node.Address.IsComponent).ToArray();
        }

        public TreeNodeStackPaneEditor[][] Addresses { get; private set; }
        public TreeNodeStackPaneEditor[] FlattenedAddresses { get; private set; }
    }
}
