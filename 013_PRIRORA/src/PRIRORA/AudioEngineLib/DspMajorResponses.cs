namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Codes of the messages the DSP engine sends: the clock status it pushes (ClockControl) and
    /// the replies to the classic phaser's queries (PhaserClassicProcess.Check), each one above the
    /// code that sets the value (DspMinorTargets).
    /// </summary>
    public enum DspMajorResponses
    {
        ClockStatus = 53,

        PhaserClassicUsed = 6103,
        PhaserClassicInState = 6105,
        PhaserClassicInputRoute = 6107,
        PhaserClassicDezipCoeff = 6109,
        PhaserClassicDezipCoeffPoles = 6111,
        PhaserClassicMix = 6113,
        PhaserClassicFeedback = 6115,
        PhaserClassicLFODelta = 6117,
        PhaserClassicLFODepth = 6119,
        PhaserClassicCenterFreq = 6121,
        PhaserClassicSampleRate = 6123,
        PhaserClassicPoles = 6125
    }
}
