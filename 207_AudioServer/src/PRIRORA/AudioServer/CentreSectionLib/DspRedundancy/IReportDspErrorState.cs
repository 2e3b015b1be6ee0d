using System;

namespace PRIRORA.AudioServer.CentreSectionLib.DspRedundancy
{
    /// <summary>
    /// Reports whether something of a DSP engine (one redundancy rank) is in error; added to that rank's
    /// <see cref="DspStateMonitor"/>.
    /// </summary>
    public interface IReportDspErrorState
    {
        bool HasErrorState { get; }

        /// <summary>Raised when <see cref="HasErrorState"/> changes value.</summary>
        event EventHandler HasErrorStateChanged;
    }
}
