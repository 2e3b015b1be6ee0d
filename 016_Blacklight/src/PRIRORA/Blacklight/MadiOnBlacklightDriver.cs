using System;
using Blacklight;
using PRIRORA.BulkIO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace PRIRORA.Blacklight
{
    /// <summary>
    /// Object that represents the MADI port(s) on a Blacklight device.
    /// </summary>
    public class MadiOnBlacklightDriver : MadiPortRangeDriver
    {
        #region Private Fields
        private PrimaryBlacklightPortDriver _blacklightPort;
        #endregion

        #region Constructors
        /// <summary>
        /// Main and backup port collections are both built from the same net domains and the same
        /// DSP core redundancy rank, so their IndexOnHost values line up one to one.
        /// </summary>
        internal MadiOnBlacklightDriver(int portNumber, BlacklightPortNetDomains blacklightPortNetDomains, PrimaryBlacklightPortDriver blacklightPortDriver)
            : base(portNumber, MadiPortCollectionFactory.CreatePrimaryMadiPorts(blacklightPortNetDomains, blacklightPortDriver.DspCoreRedundancyRank), MadiPortCollectionFactory.CreateSecondaryMadiPorts(blacklightPortNetDomains, blacklightPortDriver.DspCoreRedundancyRank), blacklightPortDriver.DspCoreRedundancyRank)
        {
            BlacklightPort = blacklightPortDriver;
            // Fixes the assigner regularity at BlacklightPort, the same value MadiPortCollectionFactory uses to size the
            // secondary port index offset.
            Regularity = AssignerRegularity.BlacklightPort;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets an object that represents the Blacklight device.
        /// </summary>
        public PrimaryBlacklightPortDriver BlacklightPort
        {
            get { return _blacklightPort; }
            private set
            {
                _blacklightPort = value;
            }
        }

        public override SeverityTraceSource Trace
        {
            get { return BlacklightPort.Trace; }
        }


        public sealed override string ShortClassification => "BLII";

        #endregion

        #region Protected Methods

        /// <summary>
        /// Adds a Blacklight rule on top of the base fitting check; a null port throws instead of
        /// reporting not fitted.
        /// </summary>
        protected override bool MadiPortShouldBeFitted(MadiPortDriver madiPortDriver)
        {
            if (madiPortDriver == null)
            {
                throw new ArgumentNullException("madiPortDriver");
            }

            if (!base.MadiPortShouldBeFitted(madiPortDriver))
            {
                return false;
            }

            // Only an eight-port BNC MADI device in live-to-broadcast compatibility mode fits a
            // subset; every other device type keeps the base result.
            if (BlacklightPort.DetectedDeviceType == BlacklightDeviceType.MadiBnc8)
            {
                if (BlacklightPort.IsInLiveToBroadcastCompatibilityMode)
                {
                    // MADI px2 is not fitted on odd indexes as we divide ports in half
                    // that define a pair of networks (or 1 main and 1 backup).
                    return (madiPortDriver.IndexOnHost % 2) == 0;
                }
            }

            return true;
        }
        #endregion
    }
}
