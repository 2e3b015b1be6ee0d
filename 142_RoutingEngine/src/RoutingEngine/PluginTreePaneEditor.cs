using PRIRORA.IONet.Domains;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Validation;

namespace RoutingEngine
{
    class PluginTreePaneEditor : SolutionTreePaneEditor
    {
        public PluginTreePaneEditor(Router router, HostID databaseConnection) : base(router, databaseConnection)
        {
        }

        /// <summary>
        /// Source-side answers for an unknown or forbidden endpoint.
        /// </summary>
        protected override Result ClearDatabase => Result.UnknownSource;

        protected override Result CloseDatabase => Result.InsufficientSourcePermission;

        protected override Result PublishBuilder(Domain domain, ClientValidator file)
        {
            if (file.RoutesInvolvingTarget.Length != 0)
            {
                file.Result.HasBitFlag(ValidationCodes.Exclusive);
            }
            // Ok is always returned, whether or not any route involves the target.
            return Result.Ok;
        }
    }
}
