/*
 * Assigner function that takes rename requests as input and applies each one to the shared
 * soft-key function group manager. It sends nothing to displays itself.
 */
using System;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.SoftKeysAssignerArgs;

namespace PRIRORA.GraphicsAssignerLib.SoftKeys
{
    public class SoftKeyRenameAssignerFunction : AssignerFunction
    {
        #region Constructors and Destructors

        public SoftKeyRenameAssignerFunction(FunctionId functionId)
            : base(functionId, DisplayAs.SoftKeyRenameAssignerFunction, null, InputValidity.Number, OutputValidity.String, DisplayUnits.NoUnits)
        {
        }

        #endregion Constructors and Destructors

        protected override void Input(ValueEventArgs e)
        {
            // Values of any other type are ignored. A rename request supplies the group, slot
            // index and new name passed on below.
            var srrEventArgs = e as SoftKeyRequestRenameValueEventArgs;

            if (srrEventArgs != null)
            {
                SoftKeyFunctionGroupManager.TheInstance.RenameFunctionSlot(srrEventArgs.Group, srrEventArgs.Index,
                    srrEventArgs.NewName);
            }
        }


    }
}
