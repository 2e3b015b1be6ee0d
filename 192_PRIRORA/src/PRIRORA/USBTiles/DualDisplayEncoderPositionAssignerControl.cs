/*
 * An encoder position control that is also an IDisplayer, so a second source can drive its RGB
 * LED. RequestPrepare and RequestDisplayValue store the latest arguments and apply them to the LED
 * unless LED output is disabled. Prepare runs the base preparation and then applies the stored
 * prepare and value arguments again. The notAssignable and id arguments are not used.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;

namespace PRIRORA.USBTiles
{
    public class DualDisplayEncoderPositionAssignerControl : EncoderPositionAssignerControl, IDisplayer
    {
        public DualDisplayEncoderPositionAssignerControl(string name, AssignerRegularity regularity, int regular, int index, TileInput encoderDelta, RgbLed rgbLed, IDisplaysLegendOrValue bitmapDisplay = null)
            : base(name, regularity, regular, index, encoderDelta, rgbLed, bitmapDisplay)
        {
        }

        public DualDisplayEncoderPositionAssignerControl(string name, AssignerRegularity regularity, int regular, int index, TileInput encoderDelta, RgbLed rgbLed, IEnumerable<IDisplaysLegendOrValue> bitmapDisplays)
            : base(name, regularity, regular, index, encoderDelta, rgbLed, bitmapDisplays)
        {
        }

        private PrepareEventArgs m_savedPrepareEventArgs;
        private ValueEventArgs m_savedValueEventArgs;

        /// <summary>
        /// This is false until LED prepare arguments exist, and true only when those arguments mark
        /// output as disabled.
        /// </summary>
        private bool LedDisabled => m_ledPrepareEventArgs != null && m_ledPrepareEventArgs.OutputValid == OutputValidity.OutputDisabled;

        void IDisplayer.RequestPrepare(PrepareEventArgs prepare)
        {
            m_savedPrepareEventArgs = prepare;
            if (!LedDisabled)
            {
                PrepareLed(prepare);
            }
        }

        void IDisplayer.RequestDisplayValue(ValueEventArgs value, bool? notAssignable, uint? id)
        {
            m_savedValueEventArgs = value;
            if (!LedDisabled)
            {
                DisplayOnLed(value);
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            // Base preparation runs first, so the stored second-source arguments are applied after
            // it.
            base.Prepare(e);
            if (!LedDisabled)
            {
                PrepareLed(m_savedPrepareEventArgs);
                DisplayOnLed(m_savedValueEventArgs);
            }
        }
    }
}
