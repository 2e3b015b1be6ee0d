using System;

namespace PRIRORA.UIFramework.Assigner.Effects.Tools
{
    /// <summary>
    /// Help avoid circular references in a class heirachy where the UX requires 
    /// both directions to be available.
    /// </summary>
    public interface IConfiguresFunctionGeneratorPlusGraphViewModel
    {
        /// <summary>
        /// Number of plot values in the graphed array
        /// </summary>
        int NumPlotValues { get; }

        /// <summary>
        /// Lower bound of frequency scale on display
        /// </summary>
        double MinGraphDisplayFreqHz { get; }

        /// <summary>
        ///  Upper bound of frequency scale on display
        /// </summary>
        double MaxGraphDisplayFreqHz { get; }

        /// <summary>
        /// Lower bound of gain scale on display
        /// </summary>
        double MinGraphDisplayGainDb { get; }

        /// <summary>
        /// Upper bound of gain scale on display
        /// </summary>
        double MaxGraphDisplayGainDb { get; }

        /// <summary>
        /// Database value for filter gain in dB
        /// </summary>
        double GainDb { get; }

        /// <summary>
        /// Event to trigger when gain value changes due to a server message
        /// </summary>
        event Action GainChanged;

        /// <summary>
        /// Database value for the tone frequency in Hz
        /// </summary>
        double ToneFreqHz { get; }

        /// <summary>
        /// Event to trigger when the tone frequency changes due to a server message.
        /// </summary>
        /// <remarks>
        /// In this control, the tone frequency is only used for the pink function
        /// So if it changes it has no meaning
        /// </remarks>
        event Action ToneFreqChanged;

        /// <summary>
        /// Display state for the bandpass filter
        /// </summary>
        bool BandPassInState { get; }

        /// <summary>
        /// Event to trigger when the bandpass filter state changes due to a server message
        /// </summary>
        event Action BandPassInChanged;

    }
}
