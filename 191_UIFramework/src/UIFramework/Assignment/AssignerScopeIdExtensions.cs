/*
 * Extension methods that build the four network id kinds from an assigner scope, copying its
 * regularity, regular flag and index. Control, control group and function group names get the
 * scope's prefix, so "Main." plus "Ok" gives "Main.Ok". Function ids use the bare name plus the
 * given location.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace UIFramework.Assignment
{
  internal static class AssignerScopeIdExtensions
  {
    public static ControlId CreateControlId(this AssignerScope scope, string name)
    {
      return new ControlId(scope.NamePrefix + name, scope.Regularity, scope.Regular, scope.Index);
    }

    public static ControlGroupId CreateControlGroupId(this AssignerScope scope, string name = "")
    {
      return new ControlGroupId(scope.NamePrefix + name, scope.Regularity, scope.Regular, scope.Index);
    }

    public static NetworkFunctionId CreateFunctionId(this AssignerScope scope, string name, AssignerFunctionLocation functionsLocation = AssignerFunctionLocation.Global)
    {
      return new NetworkFunctionId(name, scope.Regularity, scope.Regular, scope.Index, functionsLocation);
    }

    public static FunctionGroupId CreateFunctionGroupId(this AssignerScope scope, string name = "")
    {
      return new FunctionGroupId(scope.NamePrefix + name, scope.Regularity, scope.Regular, scope.Index);
    }
  }
}
