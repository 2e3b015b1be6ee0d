using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Blacklight;
using PRIRORA.BulkIO;
using PRIRORA.DspIO;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using ConfigurationSection = Options.Options;

namespace Blacklight
{
    /// <summary>
    ///     Tunes <see cref="BlacklightPortDriver" /> instances to receive slot assignments.
    /// </summary>
    internal sealed class StubScope : DisposableObject
    {
        private readonly IBlacklightEnvironment blacklightEnvironment;
        private readonly PrimaryBlacklightPortDriver port;

        /// <summary>
        ///     Initialize a new instance of the <see cref="StubScope" /> type.
        /// </summary>
        /// <param name="port">
        ///     The <see cref="BlacklightPortDriver" /> housing the
        ///     <see cref="MadiOnBlacklightDriver" /> for the tuning.
        /// </param>
        /// <param name="blacklightEnvironment">
        ///     The <see cref="IBlacklightEnvironment" /> providing the Blacklight
        ///     sample rate for the tuning
        /// </param>
        public StubScope(
            PrimaryBlacklightPortDriver port,
            IBlacklightEnvironment blacklightEnvironment)
        {
            PriroraAssert.Assert(port != null);

            this.port
                = port;

            this.blacklightEnvironment
                = blacklightEnvironment;
        }

        /// <summary>
        ///     Gets DSP audio source elements that may be routed to DSP with current Blacklight sample rate.
        /// </summary>
        public IEnumerable<IDspSource> JoinDrive
        {
            get
            {
                Func<MadiConnector, IEnumerable<IDspSource>> dspElementsFunc;
                // Live-family consoles cap each connector at the MADI channel count for the
                // current rate. Other consoles take every routable input.
                if (ConfigurationSection.IsLiveFamily)
                {
                    dspElementsFunc = GetLimitedInputs;
                }
                else
                {
                    dspElementsFunc = (connector) => connector.AllRoutableInputs;
                }
                IEnumerable<IDspSource> result
                    = GetConfiguredChannels(port, dspElementsFunc);
                PriroraAssert.Assert(result != null);
                return result;
            }
        }

        /// <summary>
        ///     Gets DSP audio destination elements that may be routed to DSP with current Blacklight sample rate.
        /// </summary>
        public IEnumerable<IDspDest> UpdateActivity
        {
            get
            {
                Func<MadiConnector, IEnumerable<IDspDest>> dspElementsFunc;
                // This follows the same rule as the sources, applied to outputs.
                if (ConfigurationSection.IsLiveFamily)
                {
                    dspElementsFunc = GetLimitedOutputs;
                }
                else
                {
                    dspElementsFunc = (connector) => connector.AllRoutableOutputs;
                }
                IEnumerable<IDspDest> result
                    = GetConfiguredChannels(port, dspElementsFunc);
                PriroraAssert.Assert(result != null);
                return result;
            }
        }

        private static IEnumerable<TElement> GetConfiguredChannels<TElement>(
             PrimaryBlacklightPortDriver port,
            Func<MadiConnector, IEnumerable<TElement>> selector)
        {
            // The elements are concatenated connector by connector in driver order and then cut to
            // the port's Blacklight channel count. The trailing connectors lose their elements
            // first.
            return
                port.MadiOnBlacklight.PrimaryMadiPortDrivers
                                     .SelectMany((portDriver) => selector(portDriver.MadiConnector))
                                     .ToArray()
                                     .Take(
                                           port.SampleRate.BlacklightConnectionChannelCount()
                                          );
        }

        private SampleRate GetSampleRate()
        {
            // When no sample rate is known, the enum default is used.
            return blacklightEnvironment.SampleRateStatus.SampleRate.GetValueOrDefault();
        }

        private IEnumerable<IDspSource> GetLimitedInputs(MadiConnector madiConnector)
        {
            return
                madiConnector.AllRoutableInputs
                             .Take(GetSampleRate().MadiConnectionChannelCount());
        }

        private IEnumerable<IDspDest> GetLimitedOutputs(MadiConnector madiConnector)
        {
            return
                madiConnector.AllRoutableOutputs
                             .Take(GetSampleRate().MadiConnectionChannelCount());
        }
    }
}
