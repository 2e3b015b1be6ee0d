using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools
{
    /// <summary>
    /// The SPL meter: its calibration mode (automatic, by microphone sensitivity, or uncalibrated) with the automatic
    /// calibration's trigger and level and the sensitivity calibration's values, its time and frequency weightings,
    /// and its meter with the level and full-scale texts (065's SPL meter control group).
    /// </summary>
    public class SplMeterViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public SplMeterViewModel()
        {
            AddChildren(
                Auto = new LedSwitchAssignerControlViewModel(),
                AutoCalib = new LedSwitchAssignerControlViewModel(),
                AutoCalibLevel = new RealAssignerControlViewModel(),
                Sens = new LedSwitchAssignerControlViewModel(),
                MicSensitivity = new RealAssignerControlViewModel(),
                CalibrationGain = new RealAssignerControlViewModel(),
                UnCal = new LedSwitchAssignerControlViewModel(),
                Fast = new LedSwitchAssignerControlViewModel(),
                Slow = new LedSwitchAssignerControlViewModel(),
                Impulse = new LedSwitchAssignerControlViewModel(),
                Z = new LedSwitchAssignerControlViewModel(),
                A = new LedSwitchAssignerControlViewModel(),
                C = new LedSwitchAssignerControlViewModel(),
                Meter = new MeterViewModel(),
                MeterText = new MeterViewModel(),
                FsMeterText = new MeterViewModel());
        }

        public EffectsRackType EffectType { get { return EffectsRackType.SplMeter; } }

        public LedSwitchAssignerControlViewModel Auto { get; }
        public LedSwitchAssignerControlViewModel AutoCalib { get; }
        public RealAssignerControlViewModel AutoCalibLevel { get; }
        public LedSwitchAssignerControlViewModel Sens { get; }
        public RealAssignerControlViewModel MicSensitivity { get; }
        public RealAssignerControlViewModel CalibrationGain { get; }
        public LedSwitchAssignerControlViewModel UnCal { get; }
        public LedSwitchAssignerControlViewModel Fast { get; }
        public LedSwitchAssignerControlViewModel Slow { get; }
        public LedSwitchAssignerControlViewModel Impulse { get; }
        public LedSwitchAssignerControlViewModel Z { get; }
        public LedSwitchAssignerControlViewModel A { get; }
        public LedSwitchAssignerControlViewModel C { get; }
        public MeterViewModel Meter { get; }
        public MeterViewModel MeterText { get; }
        public MeterViewModel FsMeterText { get; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Auto, "Auto" },
                { AutoCalib, "AutoCalib" },
                { AutoCalibLevel, "AutoCalibLevel" },
                { Sens, "Sens" },
                { MicSensitivity, "MicSensitivity" },
                { CalibrationGain, "CalibrationGain" },
                { UnCal, "UnCal" },
                { Fast, "Fast" },
                { Slow, "Slow" },
                { Impulse, "Impulse" },
                { Z, "Z" },
                { A, "A" },
                { C, "C" },
                { Meter, "Meter" },
                { MeterText, "MeterText" },
                { FsMeterText, "FsMeterText" },
            });
        }
    }
}
