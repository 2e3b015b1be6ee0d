using PRIRORA.NetworkTypes;

namespace PRIRORA.IONet.Parameters
{
    /// <summary>
    /// Something mapped to a network parameter (a controller of it, e.g. a generic function's
    /// <see cref="PRIRORA.IONet.GenericControl.ParameterController"/>), under the key by which it is reached: the id
    /// of its assigner function.
    /// </summary>
    public interface IMapsToParameter
    {
        /// <summary>The parameter mapped now, or null.</summary>
        Parameter Parameter { get; }

        FunctionId MappingKey { get; }
    }
}
