/*
 * Shared FunctionId named "No Function", Button regularity, regular and index 0.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  public static class CommonFunctionIds
  {
    public static readonly FunctionId NoFunctionId = new FunctionId("No Function", AssignerRegularity.Button, 0, 0);
  }
}
