/*
 * Binds the basic delay block to the short-delay message codes, the "Short" label used in check
 * messages and the short-delay output start slot. It also raises the upper delay bound to 96000
 * samples.
 */
namespace PRIRORA.AudioEngineLib
{
    public class ShortBasicDelayProcess 
        : BasicDelayProcess
    {
        public ShortBasicDelayProcess(ISendsToConnections connections, int num)
            : base(
                connections,
                num,
                "Short",
                (int)NET_TX_RX_CODE.DSP_SHORT_DLY_SET_ALL,

                (int)NET_RX_CODE.DSP_SHORT_DLY,

                (int)NET_TX_RX_CODE.DSP_SHORT_DLY_SET_INPUT_ROUTE,
                (int)NET_RX_CODE.DSP_SHORT_DLY_INPUT_ROUTE,

                (int)NET_TX_RX_CODE.DSP_SHORT_DLY_SET_IN_STATE,
                (int)NET_RX_CODE.DSP_SHORT_DLY_IN_STATE,

                (int)NET_TX_RX_CODE.DSP_SHORT_DLY_SET_DELAY_SAMPLES,
                (int)NET_RX_CODE.DSP_SHORT_DLY_DELAY_SAMPLES,

                FixedRoutes.SHORT_BASIC_DELAY_START_SLOT
                )
        { }

        /// <summary>
        /// Overrides the base default of 0 and is one tenth of the long delay's bound.
        /// MinDelaySamples stays 0, and DelaySamples is not clamped here.
        /// </summary>
        public override uint MaxDelaySamples { get { return 96000; } }
    }
}
