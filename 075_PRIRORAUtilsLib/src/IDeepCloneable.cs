namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     An object that copies itself together with everything it owns.
    /// </summary>
    public interface IDeepCloneable
    {
        object DeepClone();
    }
}
