namespace PRIRORA.TalbeVik
{
    /// <summary>
    /// Reports the current entry counts of the control and function dictionaries.
    /// </summary>
    public interface IReportsAssignerDictionarySizes
    {
        int GetControlDictionarySize();

        int GetFunctionDictionarySize();
    }
}
