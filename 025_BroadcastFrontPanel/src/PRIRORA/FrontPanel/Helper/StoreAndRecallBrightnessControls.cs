using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Brightness;

namespace PRIRORA.FrontPanel.Helper
{
    /// <summary>
    /// The screens' brightness with a stored level: a press of the store switch keeps the brightness, a press of the
    /// recall switch sets it back to the kept level.
    /// </summary>
    public class StoreAndRecallBrightnessControls
    {
        private readonly BrightnessFunction brightness;
        private double stored = 100;

        public StoreAndRecallBrightnessControls()
        {
            brightness = new BrightnessFunction("ScreenBrightness", AssignerRegularity.Global, 0, 0, new RealValueEventArgs(100));
            new EventTriggerSwitchAssignerFunction("ScreenBrightness.Store", AssignerRegularity.Global, 0, 0, new[] { "Store" },
                () => stored = brightness.CurrentRealValue.RealValue);
            new EventTriggerSwitchAssignerFunction("ScreenBrightness.Recall", AssignerRegularity.Global, 0, 0, new[] { "Recall" },
                () => brightness.SetValue(new RealValueEventArgs(stored)));
        }
    }
}
