/*
 * Wraps a boolean high gain sensitivity function in a bool parameter controller, and can also set
 * up a press-and-hold switch for the same function id; the function has Snapshot storage and
 * LinkTo grouping, and can be action-linked.
 */
namespace PRIRORA.ConsoleIO.Control
{
    public sealed class HighGainSensitivityParameterController : IONet.GenericControl.BoolParameterController
    {
        public const bool DefaultState = false;

        /// <summary>
        /// When a name is given, a PressHoldSwitch is constructed for the function id at the
        /// internal location with that name; the new instance is not kept in any field.
        /// </summary>
        public HighGainSensitivityParameterController (NetworkTypes.FunctionId functionId, NetworkTypes.AutoSection autoSection, string pressHoldFunctionName = null)
            : base (new HighGainSensitivityFunction (functionId, autoSection))
        {
            if (! string.IsNullOrEmpty (pressHoldFunctionName))
                new AssignerLib.Adaptors.PressHoldSwitch (functionId, NetworkTypes.AssignerFunctionLocation.Internal, pressHoldFunctionName, true, false);
        }

        [GenericFunctionLib.ActionLinkable (true)]
        [GenericFunctionLib.Storage ("Snapshot")]
        [GenericFunctionLib.Grouping ("LinkTo")]
        private sealed class HighGainSensitivityFunction
            : IONet.GenericControl.GenericFunctions.BoolParameterControlBoolGenericFunction
        {
            private static readonly string[] Legends = { "High", "High Sens", "High Gain Sensitivity" };
            public HighGainSensitivityFunction (NetworkTypes.FunctionId functionId, NetworkTypes.AutoSection autoSection)
                : base (functionId, Legends, autoSection, false)
            {
            }
        }
    }
}
