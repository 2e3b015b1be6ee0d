namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Codes of the messages sent to the DSP engine (ClockControl) and to the classic phaser
    /// process (PhaserClassicProcess). The phaser's codes follow the process messages' layout: the
    /// whole state at the base code, in-state at base + 4, input route at base + 6, then one set code
    /// per parameter, each followed by its query code (DspMajorResponses).
    /// </summary>
    public enum DspMinorTargets
    {
        SampleRate = 50,
        ClockSettings = 51,
        ClockServerSettings = 52,

        PhaserClassicStart = 6100,
        PhaserClassicInState = 6104,
        PhaserClassicPhase = 6106,
        PhaserClassicDezipCoeff = 6108,
        PhaserClassicDezipCoeffPoles = 6110,
        PhaserClassicMix = 6112,
        PhaserClassicFeedback = 6114,
        PhaserClassicLFODelta = 6116,
        PhaserClassicLFODepth = 6118,
        PhaserClassicCenterFreq = 6120,
        PhaserClassicSampleRate = 6122,
        PhaserClassicPoles = 6124
    }
}
