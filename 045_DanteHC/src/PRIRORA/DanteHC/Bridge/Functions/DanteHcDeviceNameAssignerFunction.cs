/*
 * Assigner function that forwards text input unchanged through InputReceived. Input of any other
 * value type is ignored, and with no subscriber the text is dropped. It displays as ASCII with no
 * units in regular and global scope.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DanteHC.Bridge.Functions
{
    public class DanteHcDeviceNameAssignerFunction : AssignerFunction
    {
        public DanteHcDeviceNameAssignerFunction(FunctionId id)
            : base(id, DisplayAs.ASCII, null, InputValidity.RegularAndGlobalScope, OutputValidity.RegularAndGlobalScope,
                DisplayUnits.None)
        {
        }

        public event EventHandler<TextValueEventArgs> InputReceived;

        protected override void Input(ValueEventArgs e)
        {
            var inputArgs = e as TextValueEventArgs;
            if (inputArgs != null)
            {
                InputReceived?.Invoke(this, inputArgs);
            }
        }
    }
}
