/*
 * Names the columns of a cue list, from skip, active and trigger through inputs, outputs,
 * transition, group and select.
 */
namespace PRIRORA.ViewModel.CueAutomation
{
    public enum CueElements
    {
        Skip,
        Active,
        Trigger,
        Input1,
        Input2,
        Input3,
        AllInputs,
        Fade,
        ID,
        Name,
        Output1,
        Output2,
        Output3,
        Output4,
        Output5,
        Output6,
        Output7,
        Output8,
        Output9,
        AllOutputs,
        Transition,
        Group,
        Select,
        /// <summary>
        /// CueParamsCheckedList uses this value to mean that no column is checked.
        /// </summary>
        None
    }
}
