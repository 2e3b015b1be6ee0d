using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Brightness;

namespace PRIRORA.FrontPanel.Helper
{
    /// <summary>
    /// Applies the screens' power state (on, or off while the surface hibernates); the screens here are the front
    /// panel's own, so the state is kept for what reads it.
    /// </summary>
    public class ScreenPowerStateApplier
    {
        public bool ScreensOn { get; private set; } = true;

        public void Apply(bool screensOn)
        {
            ScreensOn = screensOn;
        }
    }

    /// <summary>The screens' brightness (0 to 100 %), as the screen state manager sets it.</summary>
    public class ScreenBrightnessManager
    {
        public BrightnessFunction Brightness { get; } =
            new BrightnessFunction("ScreenPowerBrightness", AssignerRegularity.Global, 0, 0, new RealValueEventArgs(100));
    }

    /// <summary>
    /// Joins the screens' power state and brightness: the screens are on while their brightness is above zero.
    /// </summary>
    public class ScreenStateManager
    {
        public ScreenStateManager(ScreenPowerStateApplier powerStateApplier, ScreenBrightnessManager brightnessManager)
        {
            powerStateApplier.Apply(brightnessManager.Brightness.CurrentRealValue.RealValue > 0);
        }
    }
}
