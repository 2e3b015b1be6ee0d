/*
 * Feeds an LED display that shows whether a piece of hardware is fitted. The LED is On unless the
 * process is on a console, or pretending to be, and the hardware is not fitted. Only in that
 * console case does it subscribe to IsFittedChanged and resend the recomputed LED.
 */
using PRIRORA.IODevice;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using System;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

namespace PRIRORA.BulkIO.GenericControl.Functions
{
    public class HardwareIsFittedAssignerFunction : OutputOnlyAssignerFunction
    {
        private readonly HardwareObject hardwareObject;

        public HardwareIsFittedAssignerFunction(FunctionId functionId, HardwareObject hardware)
            : base(functionId, DisplayAs.LedValue, ProcessFitState(hardware))
        {
            this.hardwareObject = hardware;
            // Off a console the LED is On whatever IsFitted says, so change events would never
            // alter it.
            if (UsePretendFitedState)
            {
                this.hardwareObject.IsFittedChanged += HardwareIsFittedChanged;
            }
        }

        private static bool UsePretendFitedState
        {
            get { return ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole; }
        }

        private static LedValueEventArgs ProcessFitState(HardwareObject hardwareObject)
        {
            PriroraAssert.Assert(hardwareObject != null, "hardwareObject != null");

            // For example, on a console with IsFitted false this gives Off. With IsFitted true, or
            // off a console, it gives On.
            if (UsePretendFitedState && !hardwareObject.IsFitted)
            {
                return LedValueEventArgs.Off;
            }

            return LedValueEventArgs.On;
        }

        private void HardwareIsFittedChanged(object sender, EventArgs e)
        {
            SendToDisplays(ProcessFitState(hardwareObject));
        }
    }
}
