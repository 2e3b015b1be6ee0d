using System;

namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// A generic function that a <see cref="ParameterController"/> drives; the controller sets
    /// itself here when it takes the function.
    /// </summary>
    public interface IParameterControllerFunction
    {
        ParameterController ParameterController { get; set; }
    }

    /// <summary>
    /// A generic function holding a value of type <typeparamref name="T"/> for a parameter: the
    /// controller shows the parameter's value through <see cref="SetValue"/>, and the function hands
    /// each value it applies to the handler given in <see cref="SetUpdateHardwareHandler"/>.
    /// </summary>
    public interface IParameterControllerFunction<T> : IParameterControllerFunction
    {
        T CurrentValue { get; }

        void SetValue(T value);

        void SetUpdateHardwareHandler(Action<T> handler);
    }
}
