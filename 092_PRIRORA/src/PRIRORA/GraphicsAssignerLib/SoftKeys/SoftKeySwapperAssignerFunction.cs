/*
 * Assigner function that takes swap requests as input and asks the shared soft-key function group
 * manager to place a new function in the given group slot. Input of any other type is ignored.
 */
using System;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.SoftKeysAssignerArgs;

namespace PRIRORA.GraphicsAssignerLib.SoftKeys
{
    public class SoftKeySwapperAssignerFunction : AssignerFunction
    {
        #region Constructors and Destructors

        public SoftKeySwapperAssignerFunction(FunctionId functionId)
            : base(functionId, DisplayAs.SoftKeySwapperAssignerFunction, null, InputValidity.Number, OutputValidity.String, DisplayUnits.NoUnits)
        {
        }


        /// <summary>
        /// Although output is declared as string, this class sends nothing to displays itself.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            var srrEventArgs = e as SoftKeyRequestSwapValueEventArgs;

            if (srrEventArgs != null)
            {
                SoftKeyFunctionGroupManager.TheInstance.ReplaceFunction(srrEventArgs.Group, srrEventArgs.Index,
                    srrEventArgs.NewFunction);
            }
        }

        #endregion Constructors and Destructors
    }
}
