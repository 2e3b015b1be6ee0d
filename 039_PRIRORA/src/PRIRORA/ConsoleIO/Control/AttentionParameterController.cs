/*
 * Boolean controller for attention, wrapping a nested generic function named "Att!" plus a long
 * name chosen by Options.Options.IsLiveFamily. It overrides the grouping-master step with a fixed
 * answer.
 */
#region Using Directives

using PRIRORA.GenericFunctionLib;
using PRIRORA.IONet.GenericControl;
using PRIRORA.IONet.GenericControl.GenericFunctions;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System.Linq;

#endregion

namespace PRIRORA.ConsoleIO.Control
{
    public class AttentionParameterController : BoolParameterController
    {
        #region Public constructors

        public AttentionParameterController(FunctionId functionId, AutoSection autoSection)
            : base(new AttentionGenericFunction(functionId, autoSection))
        {
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Ignores the slaves' values entirely: it always returns true with parameterValue set to
        /// false.
        /// </summary>
        protected override bool ApplyParameterValuesToGroupingMasterWhenAllSlavesHaveValue(out bool parameterValue)
        {
            parameterValue = false;
            return true;
        }

        #endregion

        #region Nested Types

        [Grouping(Sync.Relative)]
        [Storage(Volatile.None)]
        private sealed class AttentionGenericFunction : BoolParameterControlBoolGenericFunction
        {
            #region Public constructors

            public AttentionGenericFunction(FunctionId functionId, AutoSection autoSection) : base(functionId, Names, autoSection, false)
            {
            }

            #endregion

            #region Constants

            /// <summary>
            /// Because this field is static, the choice between "Attention!" and "Attention" is
            /// made once, when the nested type is first initialised. It uses the option's value at
            /// that moment, and the result always has two names.
            /// </summary>
            private static readonly string[] Names = new[] {"Att!"}.Concat(
                Options.Options.IsLiveFamily ? new[] {"Attention!"} : new[] {"Attention"}).ToArray();

            #endregion
        }

        #endregion
    }
}
