/*
 * Wraps a boolean HPF-in function in a bool parameter controller; the function has a single
 * legend, Snapshot storage and LinkTo grouping, can be action-linked, and passes false to its base
 * as the last argument.
 */
namespace PRIRORA.ConsoleIO.Control
{
    public sealed class HpfInParameterController : IONet.GenericControl.BoolParameterController
    {
        /// <summary>
        /// Each controller gets a new function built from the given id and auto section.
        /// </summary>
        public HpfInParameterController (NetworkTypes.FunctionId functionId, NetworkTypes.AutoSection autoSection)
            : base (new HpfInFunction (functionId, autoSection))
        {
        }

        [GenericFunctionLib.ActionLinkable (true)]
        [GenericFunctionLib.Grouping ("LinkTo")]
        [GenericFunctionLib.Storage ("Snapshot")]
        private sealed class HpfInFunction
            : IONet.GenericControl.GenericFunctions.BoolParameterControlBoolGenericFunction
        {
            private static readonly string[] Legends = { "HPF " };
            public HpfInFunction (NetworkTypes.FunctionId functionId, NetworkTypes.AutoSection autoSection)
                : base (functionId, Legends, autoSection, false)
            {
            }
        }
    }
}
