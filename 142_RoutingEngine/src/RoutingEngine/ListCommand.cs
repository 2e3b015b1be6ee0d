using PRIRORA.CmdInterp;
using PRIRORA.RoutingEngine;

namespace RoutingEngine
{
    /// <summary>
    /// The command that lists the routes the router holds, one table row per route.
    /// </summary>
    internal sealed class ListCommand
    {
        private readonly Router router;

        public ListCommand(Router router)
        {
            this.router = router;
        }

        public Cmd TestNode
        {
            get { return new Cmd("LIST", "List all routes.", OnList); }
        }

        private void OnList()
        {
            new RouteTablePrinter().PrintRoutes(RouteDatabase.Instance.All);
        }
    }
}
