using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Blacklight;
using PRIRORA.BulkIO;
using PRIRORA.DspIO;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace Blacklight
{
    /// <summary>
    /// Class to retrieve the input and output within all of the configured MADI ports.
    /// </summary>
    internal sealed class BlacklightPortChannels : DisposableObject
    {

        #region --- CTOR/INIT ---

        public BlacklightPortChannels(PrimaryBlacklightPortDriver blacklightPortDriver, IBlacklightEnvironment blacklightEnvironment)
        {
            PriroraAssert.Assert(blacklightPortDriver != null);

            _blacklightPortDriver = blacklightPortDriver;
            _blacklightEnvironment = blacklightEnvironment;
        }

        #endregion // CTOR/INIT

        #region --- Fields ---

        private readonly IBlacklightEnvironment _blacklightEnvironment;

        private readonly PrimaryBlacklightPortDriver _blacklightPortDriver;

        #endregion // Fields

        #region --- Properties ---

        /// <summary>
        /// Gets an enumeration of source channels of the Blacklight port driver based on the configured signal arrangement of the Blacklight port driver.
        /// </summary>
        public IEnumerable<IDspSource> SourceChannels
        {
            get
            {
                // The Live family caps each connector at the MADI channel count for the current
                // rate. Other families take all routable inputs.
                var retVal = GetConfiguredChannels(Options.Options.IsLiveFamily ? GetLimitedInputs : (Func<MadiConnector, IEnumerable<IDspSource>>)(mc => mc.AllRoutableInputs));
                PriroraAssert.Assert(retVal != null);
                return retVal;
            }
        }

        /// <summary>
        /// Gets an enumeration of destination channels of the Blacklight port driver based on the configured signal arrangement of the Blacklight port driver.
        /// </summary>
        public IEnumerable<IDspDest> DestChannels
        {
            get
            {
                var retVal = GetConfiguredChannels(Options.Options.IsLiveFamily ? GetLimitedOutputs : (Func<MadiConnector, IEnumerable<IDspDest>>)(mc => mc.AllRoutableOutputs));
                PriroraAssert.Assert(retVal != null);
                return retVal;
            }
        }

        #endregion // Properties

        #region --- Infrastructure ---

        private SampleRate GetSampleRate()
        {
            // An unknown sample rate falls back to the default enum value, and the cap is computed
            // from that.
            return _blacklightEnvironment.SampleRateStatus.SampleRate.GetValueOrDefault();
        }

        private IEnumerable<IDspSource> GetLimitedInputs(MadiConnector mc)
        {
            return mc.AllRoutableInputs.Take(GetSampleRate().MadiConnectionChannelCount());
        }

        private IEnumerable<IDspDest> GetLimitedOutputs(MadiConnector mc)
        {
            return mc.AllRoutableOutputs.Take(GetSampleRate().MadiConnectionChannelCount());
        }

        private IEnumerable<T> GetConfiguredChannels<T>(Func<MadiConnector, IEnumerable<T>> countMadiConnection)
        {
            // The ToArray call fixes the flattened channel list before the cut. The total is then
            // cut to the Blacklight channel count of the driver's own sample rate, which can
            // differ from the environment rate used for the per-connector cap.
            return _blacklightPortDriver.MadiOnBlacklight.PrimaryMadiPortDrivers.SelectMany(port => countMadiConnection( port.MadiConnector)).ToArray().Take(( (int) _blacklightPortDriver.SampleRate.BlacklightConnectionChannelCount()));
        }

        #endregion // Infrastructure
    }
}
