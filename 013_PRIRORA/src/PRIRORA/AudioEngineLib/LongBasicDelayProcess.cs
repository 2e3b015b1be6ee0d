/*
 * Binds the basic delay block to the long-delay message codes, the "Long" label used in check
 * messages and the long-delay output start slot. It also raises the upper delay bound to 960000
 * samples.
 */
namespace PRIRORA.AudioEngineLib
{
    public class LongBasicDelayProcess 
        : BasicDelayProcess
    {
        public LongBasicDelayProcess(ISendsToConnections connections, int num)
            : base(
                connections,
                num,
                "Long",
                (int)NET_TX_RX_CODE.DSP_LONG_DLY_SET_ALL,

                (int)NET_RX_CODE.DSP_LONG_DLY,

                (int)NET_TX_RX_CODE.DSP_LONG_DLY_SET_INPUT_ROUTE,
                (int)NET_RX_CODE.DSP_LONG_DLY_INPUT_ROUTE,

                (int)NET_TX_RX_CODE.DSP_LONG_DLY_SET_IN_STATE,
                (int)NET_RX_CODE.DSP_LONG_DLY_IN_STATE,

                (int)NET_TX_RX_CODE.DSP_LONG_DLY_SET_DELAY_SAMPLES,
                (int)NET_RX_CODE.DSP_LONG_DLY_DELAY_SAMPLES,

                FixedRoutes.LONG_BASIC_DELAY_START_SLOT
                )
        { }

        /// <summary>
        /// Overrides the base default of 0. MinDelaySamples keeps its inherited 0, and nothing here
        /// clamps DelaySamples to this bound.
        /// </summary>
        public override uint MaxDelaySamples { get { return 960000; } }
    }
}
