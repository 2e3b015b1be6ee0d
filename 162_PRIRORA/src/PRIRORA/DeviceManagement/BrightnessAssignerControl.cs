/*
 * An assigner control that turns displayed values into brightness changes by passing real values
 * to a callback supplied at construction. Prepare events do nothing, so the brightness changes
 * only when a RealValueEventArgs is displayed.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// An AssignerControl that allows for adjusting the brightness of the controller or surface.
    /// </summary>
    public class BrightnessAssignerControl : AssignerControl
    {
        public delegate void SetBrightnessFn(double brightness);

        private readonly SetBrightnessFn brightnessFn;

        public BrightnessAssignerControl(SetBrightnessFn brightnessFn, String name, AssignerRegularity regularity, int regular, int index) : base(name, regularity, regular, index)
        {
            this.brightnessFn = brightnessFn;
        }
        
        public override void Prepare(PrepareEventArgs e)
        {
            // No action
        }

        public override void Display(ValueEventArgs e)
        {
            // Values of any other event type are dropped silently and leave the brightness
            // unchanged.
            var realValue = e as RealValueEventArgs;
            if (realValue != null)
            {
                // The real value is passed on unscaled.
                brightnessFn(realValue.RealValue);
            }
        }
    }
}
