using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioServer.Settings
{
    /// <summary>
    /// The console's brightness settings, kept by the audio server for every panel and tile (reached through
    /// <c>Singleton&lt;BrightnessSettingManager&gt;</c>): "ScreenBrightness" and "SurfaceBrightness" (Global), the
    /// functions that the front panel's tile configuration and control tile (088) assign their brightness controls to
    /// and the set-up menu's brightness page (151, 196's UnitBrightnessViewModel) shows. Each is a percentage, 0 to
    /// 100 as the tiles' brightness controls (162) apply it, full at first, and kept in the console storage.
    /// </summary>
    public sealed class BrightnessSettingManager
    {
        private const double FullBrightness = 100.0;

        private BrightnessSettingManager()
        {
        }

        /// <summary>The server's "Brightness Settings" step.</summary>
        public void Init()
        {
            new BrightnessSetting("ScreenBrightness", new[] { "ScrB", "Screen Bright", "Screen Brightness" });
            new BrightnessSetting("SurfaceBrightness", new[] { "SrfB", "Surface Bright", "Surface Brightness" });
        }

        private sealed class BrightnessSetting : IntRealGenericFunction
        {
            public BrightnessSetting(string name, string[] legends) : base(new RealValueEventArgs(FullBrightness), 0.0, FullBrightness)
            {
                SetFunctions(new KnobGenericAssignerFunction(name, AssignerRegularity.Global, 0, 0, DisplayAs.Percentage, legends, this),
                             new ConsoleStorageGenericStorage(this),
                             new NoGenericGrouping(this));
            }

            /// <summary>The server drives no lights of its own: the panels and tiles follow the function.</summary>
            protected override void UpdateHardware()
            {
            }
        }
    }
}
