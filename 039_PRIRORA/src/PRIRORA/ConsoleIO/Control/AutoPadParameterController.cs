/*
 * Boolean controller for auto pad, wrapping a nested generic function named "AtPd" and "AutoPad".
 * The function has no grouping, non-volatile storage and action linking enabled, and the
 * controller also exposes a public default constant.
 */
#region Using Directives

using PRIRORA.GenericFunctionLib;
using PRIRORA.IONet.GenericControl;
using PRIRORA.IONet.GenericControl.GenericFunctions;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.ConsoleIO.Control
{
    public sealed class AutoPadParameterController : BoolParameterController
    {
        #region Public constructors

        public AutoPadParameterController(FunctionId functionId, AutoSection autoSection) : base(new AutoPadGenericFunction(functionId, autoSection))
        {
        }

        #endregion

        #region Nested Types

        [Grouping(GenericFunctionLib.Grouping.None)]
        [Storage(Volatile.None)]
        [ActionLinkable(true)]
        private sealed class AutoPadGenericFunction : BoolParameterControlBoolGenericFunction
        {
            #region Public constructors

            public AutoPadGenericFunction(FunctionId functionId, AutoSection autoSection) : base(functionId, Names, autoSection, false)
            {
            }

            #endregion

            #region Constants

            private static readonly string[] Names = new[] {"AtPd", "AutoPad"};

            #endregion
        }

        #endregion

        #region Constants

        /// <summary>
        /// This constant is separate from the literal false passed to the nested function's base
        /// constructor, so changing one does not change the other.
        /// </summary>
        public const bool DefaultValue = false;

        #endregion
    }
}
