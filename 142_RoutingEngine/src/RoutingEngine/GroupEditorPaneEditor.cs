using PRIRORA.IONet.Domains;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Validation;

namespace RoutingEngine
{
    class GroupEditorPaneEditor : SolutionTreePaneEditor
    {
        public GroupEditorPaneEditor(Router router, HostID target) : base(router, target)
        {
        }

        /// <summary>
        /// Destination-side answers for an unknown or forbidden endpoint.
        /// </summary>
        protected override Result ClearDatabase => Result.UnknownDestination;

        protected override Result CloseDatabase => Result.InsufficientDestinationPermission;

        protected override Result PublishBuilder(Domain domain, ClientValidator file)
        {
            // Length is never negative, so casting the route count to uint keeps it exact.
            return ActionEditorPaneEditor.ListDomain(
                Router,
                domain,
                file.Permission,
                (uint)file.RoutesInvolvingTarget.Length
            );
        }
    }
}
