using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Function to provide a LED On/Off Display for an AssignerFunction.
    /// </summary>
    public class LedOnOffFunction : AssignerFunction
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public LedOnOffFunction(string name, int regular, AssignerRegularity regularity, int index, string[] legends = null)
            : base(name, regularity, regular, index, DisplayAs.Led, LedValueEventArgs.Off, InputValidity.NoValidation, OutputValidity.Mandatory, DisplayUnits.None,
                   LedColourType.Red, true)
        {
            if (legends != null)
            {
                AddLegends(legends);
            }
        }


        /// <summary>
        /// Send e values from the control function into the Assigners core function.
        /// </summary>
        /// <param name="e">The ValueEventArgs containing the data to be sent.</param>
        protected override void Input(ValueEventArgs e)
        {
            // Momentary behaviour: the lamp follows the switch, on while pressed and off on
            // release; other switch events leave it unchanged.
            if (e is SwitchValueEventArgs switchVal)
            {
                if (switchVal.SwitchValue == SwitchEventType.Pressed)
                {
                    SendToDisplays(LedValueEventArgs.On);
                }
                else if (switchVal.SwitchValue == SwitchEventType.Released)
                {
                    SendToDisplays(LedValueEventArgs.Off);
                }
            }
        }

       

        
    }
}
