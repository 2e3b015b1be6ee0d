using PRIRORA.IONet.GenericControl.GenericFunctions;

namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// Controls a boolean network parameter through a switch.
    /// </summary>
    public class BoolParameterController : ParameterController<bool>
    {
        public BoolParameterController(BoolParameterControlBoolGenericFunction function)
            : base(function)
        {
        }
    }
}
