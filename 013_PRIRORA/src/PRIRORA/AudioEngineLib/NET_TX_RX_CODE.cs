namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Codes of the messages sent to the down mixer, loudness meter, basic delay, transfer function
    /// analyser and true peak meter processes. Each process has a block of codes: its whole state
    /// at the base code, in-state at base + 4, input route at base + 6, then one set code per
    /// parameter; the query of each value (NET_RX_CODE) is one above it.
    /// </summary>
    public enum NET_TX_RX_CODE
    {
        DSP_DMIX_SET_ALL = 10500,
        DSP_DMIX_SET_DMIX_INPUT_ROUTE = 10506,
        DSP_DMIX_SET_INPUT_SUM_GAIN = 10508,
        DSP_DMIX_SET_OUTPUT_SUM_GAIN = 10510,
        DSP_LM_SET_ALL = 10600,
        DSP_LM_SET_INPUT_ROUTE = 10606,
        DSP_LM_SET_FORMAT_GAIN = 10608,
        DSP_LM_SET_LI_REL_THRESH = 10610,
        DSP_LM_SET_LRA_REL_THRESH = 10612,
        DSP_LM_RESET = 10616,
        DSP_LM_START = 10618,
        DSP_LM_STOP = 10620,
        DSP_LONG_DLY_SET_ALL = 10700,
        DSP_LONG_DLY_SET_IN_STATE = 10704,
        DSP_LONG_DLY_SET_INPUT_ROUTE = 10706,
        DSP_LONG_DLY_SET_DELAY_SAMPLES = 10708,
        DSP_SHORT_DLY_SET_ALL = 10800,
        DSP_SHORT_DLY_SET_IN_STATE = 10804,
        DSP_SHORT_DLY_SET_INPUT_ROUTE = 10806,
        DSP_SHORT_DLY_SET_DELAY_SAMPLES = 10808,
        DSP_TF_ANALYSER_SET_ALL = 10900,
        DSP_TF_ANALYSER_SET_INPUT_ROUTE = 10906,
        DSP_TF_ANALYSER_SET_IR_DISPLAY = 10908,
        DSP_TF_ANALYSER_SET_IR_FFT_LENGTH = 10910,
        DSP_TF_ANALYSER_SET_IR_FIFO_AVE_LENGTH = 10912,
        DSP_TF_ANALYSER_SET_IR_METER_CENTRE_SAMPLE = 10914,
        DSP_TF_ANALYSER_SET_IR_SAMPLES_PER_METER_VALUE = 10916,
        DSP_TF_ANALYSER_SET_MEASUREMENT_SOURCE = 10918,
        DSP_TF_ANALYSER_SET_PLAY = 10920,
        DSP_TF_ANALYSER_SET_REFERENCE_SOURCE = 10922,
        DSP_TF_ANALYSER_SET_REF_MAG_THRESH_DB = 10924,
        DSP_TF_ANALYSER_RESET_IR = 10926,
        DSP_TF_ANALYSER_RESET_TF = 10928,
        DSP_TF_ANALYSER_SET_TF_FIFO_AVE_LENGTH = 10930,
        DSP_TF_ANALYSER_SET_TF_REF_DELAY = 10932,
        DSP_TF_ANALYSER_SET_TF_USE_POLAR_AVE = 10934,
        DSP_TPM_SET_ALL = 11000,
        DSP_TPM_SET_INPUT_ROUTE = 11006,
        DSP_TPM_RESET_PEAK_HOLD = 11008,
    }
}
