#region Using Directives
using System;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using IONetSignals = PRIRORA.IONet.Signals;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.NetworkTypes.IODevice;
#endregion
namespace PRIRORA.DraneNo
{
    /// <summary>
    /// Protocol descriptor for Dante. Every connection it builds shares one Classification titled
    /// "Dante" and may carry only Audio, Metering, Serial and UDP signals.
    /// </summary>
    public class DanteCommunicationsProtocol : CommunicationsProtocol
    {
        /// <summary>
        /// The protocol title.
        /// </summary>
        public const string Title = "Dante";

        /// <summary>
        /// The supported signals.
        /// </summary>
        private const IONetSignals DanteSupportedSignals = (IONetSignals.Audio | 
            IONetSignals.Metering| IONetSignals.Serial | IONetSignals.UDP);
        public DanteCommunicationsProtocol() : base(Title)
        {
        }
        /// <summary>
        /// Lazy with no factory calls the public parameterless constructor on first access to
        /// Instance and, by default, creates it only once across threads. The constructor stays
        /// public, so other instances can still be made.
        /// </summary>
        private static readonly Lazy<DanteCommunicationsProtocol> instance = new Lazy<DanteCommunicationsProtocol>();
        private static readonly Classification classification = new Classification(Title);

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static DanteCommunicationsProtocol Instance
        {
            get { return instance.Value; }
        }

        /// <summary>
        /// Gets the supported signals.
        /// </summary>
        /// <value>The supported signals.</value>
        public override IONetSignals SupportedSignals
        {
            get { return DanteSupportedSignals; }
        }

        /// <summary>
        /// Builds a dante connection
        /// </summary>
        /// <param name="id">The connection id</param>
        /// <param name="redundancy">The connection redundancy</param>
        /// <returns>A Dante connection</returns>
        public override Connection BuildConnection(ConnectionID id, RedundancyRank redundancy = RedundancyRank.Main)
        {
            // This overload always builds a virtual connection that carries every supported
            // signal.
            return BuildConnection(id, true, redundancy, null);
        }

        /// <summary>
        /// Builds a dante connection
        /// </summary>
        /// <param name="id">The connection id</param>
        /// <param name="isVirtual">if set to <c>true</c> the connection is virtual.</param>
        /// <param name="redundancy">The connection redundancy</param>
        /// <param name="supportedSignalsSubSet">A sub set of supported signals if the supported signals of the new connection need to be 
        /// only a subset of all the supported dante signals. When this is not specified (null) then the supported signals of the new 
        /// connection will be same all all supported dante signals.</param>
        /// <returns>A Dante connection</returns>
        public Connection BuildConnection(ConnectionID id, bool isVirtual = true,
            RedundancyRank redundancy = RedundancyRank.Main, IONetSignals? supportedSignalsSubSet = null)
        {
            IONetSignals supportedSignals = ValidateSignalsSubSet(supportedSignalsSubSet);
            return new Connection(id, classification, supportedSignals, redundancy, isVirtual);
        }
        /// <summary>
        /// With no subset, the full supported set is returned. Otherwise the subset is accepted
        /// only if intersecting it with the supported signals leaves it unchanged. For example,
        /// Audio | Serial passes, but any flag outside the four supported ones throws
        /// ArgumentException.
        /// </summary>
        private IONetSignals ValidateSignalsSubSet(IONetSignals? signalsSubSet)
        {
            if (!signalsSubSet.HasValue)
            {
                return SupportedSignals;
            }
            else if (SupportedSignals.IntersectionWith(signalsSubSet.Value) != signalsSubSet.Value)
            {
                throw new ArgumentException("One or more specified " 
                    + "supported signals are not supported by the protocol", nameof(signalsSubSet));
            }
            return signalsSubSet.Value;
        }
    }
}
