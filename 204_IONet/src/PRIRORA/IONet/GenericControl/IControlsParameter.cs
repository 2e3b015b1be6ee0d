using PRIRORA.IONet.Parameters;

namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// Something that controls a network parameter of type <typeparamref name="T"/> (a
    /// <see cref="ParameterController{T}"/>).
    /// </summary>
    public interface IControlsParameter<T> : IMapsToParameter
    {
    }
}
