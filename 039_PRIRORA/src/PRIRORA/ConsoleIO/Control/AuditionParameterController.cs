/*
 * Boolean controller for audition. It wraps a nested generic function named "Aud " and "Audition"
 * that carries relative grouping, non-volatile storage and action linking, and it keeps all other
 * base controller behaviour.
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
    public class AuditionParameterController : BoolParameterController
    {
        #region Public constructors

        public AuditionParameterController(FunctionId functionId, AutoSection autoSection)
            : base(new AuditionGenericFunction(functionId, autoSection))
        {
        }

        #endregion

        #region Nested Types

        [Grouping(Sync.Relative)]
        [Storage(Volatile.None)]
        [ActionLinkable(true)]
        private sealed class AuditionGenericFunction : BoolParameterControlBoolGenericFunction
        {
            #region Public constructors

            /// <summary>
            /// Passes the same arguments to the base constructor as the attention function does.
            /// Only the names and the attributes differ.
            /// </summary>
            public AuditionGenericFunction(FunctionId functionId, AutoSection autoSection) : base(functionId, Names, autoSection, false)
            {
            }

            #endregion

            #region Constants

            /// <summary>
            /// The short name keeps its trailing space, and that space is part of the string handed
            /// to the base constructor.
            /// </summary>
            private static readonly string[] Names = new[] {"Aud ", "Audition"};

            #endregion
        }

        #endregion
    }
}
