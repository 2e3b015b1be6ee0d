/*
 * Decides which of two paths in a query result is the source and which is the destination, first
 * from the routes the result reports, then from whether a route between their regularities is
 * possible at all.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;

namespace PRIRORA.GraphicsAssignerLib.Query
{
  public static class QueryUtils
  {
    public static bool IsValidRoute(AssignerRegularity inputRegularity, AssignerRegularity outputRegularity)
    {
      // A route is valid if the input regularity routes to the output bus regularity, or if the
      // output is a VCA that controls that input.
      return PathRegularityConfig.RoutesToBusRegularity(inputRegularity, outputRegularity)
             || (PathRegularityConfig.IsVca(outputRegularity)
                 && PathRegularityConfig.ControlledByVcas(inputRegularity));
    }


    public static void DetermineSourceAndDestination(
      QueryResult queryResult, 
      RegularAndRegularity otherPath, 
      out RegularAndRegularity sourcePath, 
      out RegularAndRegularity destPath)
    {
      sourcePath = null;
      destPath = null;

      if (queryResult == null)
      {
        return;
      }

      var queriedPath = new RegularAndRegularity(queryResult.QueriedPath.Regularity, queryResult.QueriedPath.Regular);
      var otherPathReg = new RegularAndRegularity(otherPath.Regularity, otherPath.Regular);

      // Reported routes win over merely possible ones; if no check matches, both outputs stay
      // null.
      if (queryResult.RoutedPathsIn.ContainsValue(otherPathReg))
      {
        sourcePath = otherPathReg;
        destPath = queriedPath;
      }
      else if (queryResult.RoutedPathsOut.ContainsValue(otherPathReg))
      {
        sourcePath = queriedPath;
        destPath = otherPathReg;
      }
      else if (IsValidRoute(otherPathReg.Regularity, queriedPath.Regularity))
      {
        sourcePath = otherPathReg;
        destPath = queriedPath;
      }
      else if (IsValidRoute(queriedPath.Regularity, otherPathReg.Regularity))
      {
        sourcePath = queriedPath;
        destPath = otherPathReg;
      }
    }
  }
}
