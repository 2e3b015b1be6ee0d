using System;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IONet.GenericControl.Construction
{
    /// <summary>
    /// Builds the controller for one type of network parameter; registered with
    /// <see cref="Profiler"/>.
    /// </summary>
    public abstract class ParameterControllerFactory
    {
        /// <summary>The type of parameter (or its base) that this factory builds controllers for.</summary>
        protected abstract Type ControlledParameterType { get; }

        protected abstract ParameterController Build(Args args);

        internal bool Controls(Parameter parameter)
        {
            return ControlledParameterType.IsInstanceOfType(parameter);
        }

        internal ParameterController Build(FunctionId functionId, Parameter parameter)
        {
            return Build(new Args(functionId, parameter));
        }

        /// <summary>What a controller is built from: its function's id and the parameter it is built for.</summary>
        public sealed class Args
        {
            internal Args(FunctionId functionId, Parameter parameter)
            {
                FunctionId = functionId;
                Parameter = parameter;
            }

            public FunctionId FunctionId { get; }

            public Parameter Parameter { get; }
        }
    }
}
