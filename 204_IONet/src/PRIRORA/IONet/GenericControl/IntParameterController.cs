namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// Controls an integer network parameter through a knob (039's pad amount and wireless
    /// statuses).
    /// </summary>
    public class IntParameterController : ParameterController<int>
    {
        public IntParameterController(ParameterControlIntRealGenericFunction function)
            : base(function)
        {
        }
    }
}
