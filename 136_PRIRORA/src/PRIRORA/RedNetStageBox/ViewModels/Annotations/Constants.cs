namespace PRIRORA.RedNetStageBox.ViewModels.Annotations
{
    /// <summary>
    /// The type whose namespace AssignableParameterAttribute prefixes its function names with (MP8R.cs); written from
    /// that caller, which reads nothing else of it.
    /// </summary>
    public static class Constants
    {
    }
}
