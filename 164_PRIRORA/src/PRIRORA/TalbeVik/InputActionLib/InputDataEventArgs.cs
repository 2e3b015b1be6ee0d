/*
 * Base for event arguments that carry the input data handed to input actions.
 */
using System;
using PRIRORA.NetworkTypes.InputActionLib;

namespace PRIRORA.TalbeVik.InputActionLib
{

    public abstract class InputDataEventArgs: EventArgs, ISpecifiesInputActionData
    {
        public abstract IInputActionData Data { get; }
    }
}
