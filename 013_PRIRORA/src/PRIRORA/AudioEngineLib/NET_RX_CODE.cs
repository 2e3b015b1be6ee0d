namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Codes of the queries whose replies those processes' Check compares: the used query (named
    /// after the process) at base + 3, and each value's query one above the code that sets it
    /// (NET_TX_RX_CODE).
    /// </summary>
    public enum NET_RX_CODE
    {
        DSP_DMIX_INPUT_SUM_GAIN = 10509,
        DSP_DMIX_OUTPUT_SUM_GAIN = 10511,
        DSP_LM = 10603,
        DSP_LM_INPUT_ROUTE = 10607,
        DSP_LM_LI_REL_THRESH = 10611,
        DSP_LM_LRA_REL_THRESH = 10613,
        DSP_LM_OUTPUT_GAIN = 10615,
        DSP_LONG_DLY = 10703,
        DSP_LONG_DLY_IN_STATE = 10705,
        DSP_LONG_DLY_INPUT_ROUTE = 10707,
        DSP_LONG_DLY_DELAY_SAMPLES = 10709,
        DSP_SHORT_DLY = 10803,
        DSP_SHORT_DLY_IN_STATE = 10805,
        DSP_SHORT_DLY_INPUT_ROUTE = 10807,
        DSP_SHORT_DLY_DELAY_SAMPLES = 10809,
        DSP_TF_ANALYSER = 10903,
        DSP_TF_ANALYSER_INPUT_ROUTE = 10907,
        DSP_TF_ANALYSER_IR_DISPLAY = 10909,
        DSP_TF_ANALYSER_IR_FFT_LENGTH = 10911,
        DSP_TF_ANALYSER_IR_FIFO_AVE_LENGTH = 10913,
        DSP_TF_ANALYSER_IR_METER_CENTRE_SAMPLE = 10915,
        DSP_TF_ANALYSER_IR_SAMPLES_PER_METER_VALUE = 10917,
        DSP_TF_ANALYSER_MEASUREMENT_SOURCE = 10919,
        DSP_TF_ANALYSER_PLAY = 10921,
        DSP_TF_ANALYSER_REFERENCE_SOURCE = 10923,
        DSP_TF_ANALYSER_REF_MAG_THRESH_DB = 10925,
        DSP_TF_ANALYSER_TF_FIFO_AVE_LENGTH = 10931,
        DSP_TF_ANALYSER_TF_REF_DELAY = 10933,
        DSP_TF_ANALYSER_TF_USE_POLAR_AVE = 10935,
        DSP_TPM = 11003,
        DSP_TPM_INPUT_ROUTE = 11007,
    }
}
