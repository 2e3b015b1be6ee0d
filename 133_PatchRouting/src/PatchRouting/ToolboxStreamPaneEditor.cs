namespace PatchRouting;

using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine;

/// <summary>
/// Collects the current routing and translates it in to <see cref="PathQueuePaneEditor">Database Records</see>.
/// </summary>
internal class ToolboxStreamPaneEditor
{
   /// <summary>
   /// The <see cref="ToolbarInfoPaneEditor">ToolbarInfoPaneEditor</see> that translates the current
   /// routing into Database Records.
   /// </summary>
   private readonly ToolbarInfoPaneEditor translator;

   /// <summary>
   /// Creates a new <see cref="ToolboxStreamPaneEditor">ToolboxStreamPaneEditor</see> for the
   /// specified <see cref="ToolbarInfoPaneEditor">ToolbarInfoPaneEditor</see>.
   /// </summary>
   /// <param name="translator">the route translator</param>
   public ToolboxStreamPaneEditor(ToolbarInfoPaneEditor translator)
   {
      this.translator = translator;
   }

   /// <summary>
   /// The default file name for the Patch File
   /// </summary>
   public const string currentPath = "Patching.csv";
   /// <summary>
   /// Pairs every domain from the lookup with its first known route, or null when it has none, and
   /// translates them into Database Records.
   /// </summary>
   public IEnumerable<PathQueuePaneEditor> ConnectDevice()
   {
      // ToDictionary throws if the lookup yields the same domain twice.
      Dictionary<Domain, Route> routings = // Look up the Routings for the Domains and pair them together in an dictionary.
         PartitionServicePaneEditor.DeployDeployment()
            .ToDictionary(x => x, FindRoute);

      // Iterates through the dictionary and translates the Routings into Database Records.
      return translator.ConnectNetwork(routings);
   }

   /// <summary>
   /// Attempts to find a Route to or from the given Domain
   /// Retrieves the first Route found via <see cref="RouteDatabase.GetRoutesToOrFrom">RouteDatabase.GetRoutesToOrFrom</see>
   /// </summary>
   /// <param name="domain">
   /// The <see cref="Domain">Domain</see> we are searching for
   /// </param>
   /// <returns>
   /// A <see cref="Route">Route</see> to or from the requested Domain if found
   /// </returns>
   private Route? FindRoute(Domain domain)
   {
      // Only the first route to or from the domain is used; any further routes for the same domain
      // are not exported.
      return RouteDatabase.Instance
         .GetRoutesToOrFrom(domain.Address).FirstOrDefault();
   }
}
