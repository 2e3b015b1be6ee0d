using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.GenericControl.Construction;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// The process's register of parameter controller factories: which controller a network
    /// parameter gets is decided by the first registered factory that controls its type.
    /// </summary>
    public sealed class Profiler
    {
        private readonly object syncRoot = new object();
        private readonly List<ParameterControllerFactory> factories = new List<ParameterControllerFactory>();

        private Profiler()
        {
        }

        public static Profiler Instance { get; } = new Profiler();

        public void RegisterParameterControllerFactories(params ParameterControllerFactory[] parameterControllerFactories)
        {
            lock (syncRoot)
            {
                factories.AddRange(parameterControllerFactories);
            }
        }

        /// <summary>
        /// The controller for <paramref name="parameter"/>, or null when no factory controls its type.
        /// </summary>
        internal ParameterController BuildParameterController(FunctionId functionId, Parameter parameter)
        {
            ParameterControllerFactory factory;
            lock (syncRoot)
            {
                factory = factories.FirstOrDefault(f => f.Controls(parameter));
            }
            return factory?.Build(functionId, parameter);
        }
    }
}
