/*
 * Wraps a boolean limiter-active function in a bool parameter controller; the function has two
 * legends, Relative grouping and no storage, can be action-linked, and passes false to its base as
 * the last argument.
 */
namespace PRIRORA.ConsoleIO.Control
{
    public class LimiterActiveParameterController : IONet.GenericControl.BoolParameterController
    {
        /// <summary>
        /// Each controller gets a new function built from the given id and auto section.
        /// </summary>
        public LimiterActiveParameterController (NetworkTypes.FunctionId functionId, NetworkTypes.AutoSection autoSection)
            : base (new LimiterActiveFunction (functionId, autoSection))
        {
        }

        [GenericFunctionLib.Grouping ("Relative")]
        [GenericFunctionLib.Storage ("None")]
        [GenericFunctionLib.ActionLinkable (true)]
        private sealed class LimiterActiveFunction
            : IONet.GenericControl.GenericFunctions.BoolParameterControlBoolGenericFunction
        {
            private static readonly string[] Legends = { "LA  ", "Limiter Active" };
            public LimiterActiveFunction (NetworkTypes.FunctionId functionId, NetworkTypes.AutoSection autoSection)
                : base (functionId, Legends, autoSection, false)
            {
            }
        }
    }
}
