using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;


namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    /// <summary>
    /// This assigner function is used to send switch input events to assigned displays.
    /// </summary>
    public class SwitchValueSenderAssignerFunction : AssignerFunction
    {
        #region Constructor
        /// <summary>
        /// No legends are given; both input and output accept any value, and the LED starts off.
        /// </summary>
        public SwitchValueSenderAssignerFunction(FunctionId functionId)
            : base(functionId, DisplayAs.SwitchNotification, null, InputValidity.AnyValue,
                OutputValidity.AnyValue, DisplayUnits.None, LedColourType.Off, true)
        { }
        #endregion // Constructor

        #region Input
        /// <summary>
        /// This function only pushes values out to displays; any input call throws.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            // This assigner function should provide input to connected displays, not receive it
            throw new NotImplementedException("This function does not accept input");
        }
        #endregion // Input
    }
}
