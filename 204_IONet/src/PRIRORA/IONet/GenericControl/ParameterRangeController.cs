using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Parameters;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// Controls one range of network parameters (a device's, or one channel's): each parameter
    /// gets the controller its type's factory builds (see <see cref="Profiler"/>), with a function
    /// named after the parameter. A controller is kept by that name once built, so parameters
    /// connected again later (a device that comes back) are mapped to the same functions.
    /// </summary>
    public sealed class ParameterRangeController
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("ParameterRangeController");

        private readonly FunctionIdFactory functionIdFactory;
        private readonly object syncRoot = new object();
        private readonly Dictionary<string, ParameterController> controllers = new Dictionary<string, ParameterController>();

        public ParameterRangeController(FunctionIdFactory functionIdFactory)
        {
            this.functionIdFactory = functionIdFactory;
        }

        /// <summary>
        /// Maps a controller to each of the parameters of <paramref name="domain"/> given; a
        /// parameter that no factory controls is left uncontrolled. A device parameter that has no
        /// network parameter comes as null and is passed over.
        /// </summary>
        public void ConnectParameters(Domain domain, IEnumerable<Parameter> parameters)
        {
            lock (syncRoot)
            {
                foreach (var parameter in parameters.WhereNotNull())
                {
                    if (controllers.TryGetValue(parameter.Name, out var controller) && controller.Map(parameter))
                        continue;

                    controller = Profiler.Instance.BuildParameterController(functionIdFactory.Create(parameter.Name), parameter);
                    if (controller == null)
                    {
                        Trace.TraceEvent(TraceEventType.Verbose, 0, "No controller for parameter {0} of {1}", parameter.Name, domain);
                        continue;
                    }

                    controller.Map(parameter);
                    controllers[parameter.Name] = controller;
                }
            }
        }

        /// <summary>
        /// Unmaps the controllers of the parameters given; the controllers are kept.
        /// </summary>
        public void DisconnectParameters(IEnumerable<Parameter> parameters)
        {
            lock (syncRoot)
            {
                foreach (var parameter in parameters.WhereNotNull())
                {
                    if (controllers.TryGetValue(parameter.Name, out var controller) && ReferenceEquals(controller.Parameter, parameter))
                        controller.Unmap();
                }
            }
        }

        /// <summary>
        /// The controller mapped to <paramref name="parameter"/> now, or null.
        /// </summary>
        public ParameterController GetParameterControllerForParameter(Parameter parameter)
        {
            lock (syncRoot)
            {
                return controllers.Values.FirstOrDefault(controller => ReferenceEquals(controller.Parameter, parameter));
            }
        }
    }
}
