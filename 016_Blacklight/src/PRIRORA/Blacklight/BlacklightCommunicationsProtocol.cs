/*
 * A TDM communications protocol titled "Blacklight". It has a lazily created shared instance. It
 * builds connections classified under that title that are online from the start, and reports
 * channel capacity per signal type and sample rate.
 */
using System;
using System.ComponentModel.Composition;
using Options;
using PRIRORA.BulkIO;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UtilsLib;


namespace PRIRORA.Blacklight
{
    public sealed class BlacklightCommunicationsProtocol : TdmCommunicationsProtocol
    {
        public const string Title = "Blacklight";

        public BlacklightCommunicationsProtocol()
            : base(Title)
        {
        }

        /// <summary>
        /// Lazy&lt;T&gt; constructs the instance through the public parameterless constructor on
        /// first access. By default it creates only one instance even under concurrent access.
        /// </summary>
        private static readonly Lazy<BlacklightCommunicationsProtocol> Instance2 = new Lazy<BlacklightCommunicationsProtocol>();

        private static readonly Classification BlacklightClassification = new Classification(Title);


        public static BlacklightCommunicationsProtocol Instance => Instance2.Value;

        public override Connection BuildConnection(ConnectionID id, RedundancyRank redundancy = RedundancyRank.Main)
        {
            var connection = new Connection(id, BlacklightClassification, SupportedSignals);
            // Every new connection starts as Online.
            connection.NetStatus = NetworkStatus.Online;
            return connection;
        }

        /// <summary>
        /// Examples: 48000 Hz gives 512 audio channels, or 256 on the live family. 96000 Hz gives
        /// 256. 192000 Hz gives 0. Rates below 48 kHz take the first branch.
        /// </summary>
        public override int GetChannelCount(int sampleRateHz, Signals signal)
        {
            switch (signal)
            {
                case Signals.Audio:
                    {
                        if (sampleRateHz <= SampleRate.Rate48KHZ.Rate())
                        {
                            return Options.Options.IsLiveFamily ? 256 : 512;
                        }

                        if (sampleRateHz <= 96000)
                        {
                            return 256;
                        }

                        return 0;
                    }
                // GPI, SOE and control signals have no channel limit.
                case Signals.Gpi:
                case Signals.SOE:
                case Signals.Control:
                    {
                        return int.MaxValue;
                    }
            }

            // Any other signal type has no channels.
            return 0;
        }
    }
}
