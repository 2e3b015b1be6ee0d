using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace UIFramework.Assignment
{
  /// <summary>
  /// Provides some extension methods to ease the creation of identifiers for an assigner scope.
  /// </summary>
  internal static class AssignerScopeExtensions
  {
    /// <summary>
    /// Creates a new <see cref="ControlId">ControlId</see> for the <see cref="AssignerScope"/> and the given <paramref name="path"/>.
    /// </summary>
    /// <param name="scope">assigner scope</param>
    /// <param name="path">current path</param>
    /// <returns><see cref="ControlId"/> object of the scope</returns>
    /// <seealso cref="ControlId"/>
    public static ControlId CreateControlId(this AssignerScope scope, string path)
    {
      // The control name is the scope's name prefix followed by the path, so a prefix "A." and
      // path "B" give "A.B"; the other three values are copied from the scope unchanged.
      return new ControlId(scope.NamePrefix + path, scope.Regularity, scope.Regular, scope.Index);
    }

    /// <summary>
    /// Creates a new <see cref="ControlGroupId">ControlGroupId</see> for the <see cref="AssignerScope"/> and the given <paramref name="path"/>.
    /// </summary>
    /// <param name="scope">assigner scope</param>
    /// <param name="path">current path</param>
    /// <returns><see cref="ControlGroupId"/> object of the scope</returns>
    /// <seealso cref="ControlGroupId"/>
    public static ControlGroupId CreateControlGroupId(this AssignerScope scope, string path = "")
    {
      // With the default empty path the group name is just the scope's name prefix.
      return new ControlGroupId(scope.NamePrefix + path, scope.Regularity, scope.Regular, scope.Index);
    }

    /// <summary>
    /// Creates a new <see cref="NetworkFunctionId">NetworkFunctionId</see> for the <see cref="AssignerScope"/> and the given <paramref name="path"/>.
    /// </summary>
    /// <param name="scope">assigner scope</param>
    /// <param name="path">current path</param>
    /// <param name="location">function location</param>
    /// <returns><see cref="NetworkFunctionId"/> object of the scope</returns>
    /// <seealso cref="NetworkFunctionId"/>
    public static NetworkFunctionId CreateFunctionId(this AssignerScope scope, string path,
                                          AssignerFunctionLocation location = AssignerFunctionLocation.AssignerLocalFunction)
    {
      // The path is used as given, without the scope's name prefix that the control and group
      // identifiers get, so only the regularity, regular and index values tie this identifier to
      // the scope.
      return new NetworkFunctionId(path,
                                   scope.Regularity,
                                   scope.Regular,
                                   scope.Index,
                                   location);
    }

    /// <summary>
    /// Creates a new <see cref="FunctionGroupId">FunctionGroupId</see> for the <see cref="AssignerScope"/> and the given <paramref name="path"/>.
    /// </summary>
    /// <param name="scope">assigner scope</param>
    /// <param name="path">current path</param>
    /// <returns><see cref="FunctionGroupId"/> object of the scope</returns>
    /// <seealso cref="FunctionGroupId"/>
    public static FunctionGroupId CreateFunctionGroupId(this AssignerScope scope, string path = "")
    {
      // Named like the control group identifier, so both groups built for the same scope and path
      // share the name prefix plus path.
      return new FunctionGroupId(scope.NamePrefix + path,
                                 scope.Regularity,
                                 scope.Regular,
                                 scope.Index);
    }
  }
}
