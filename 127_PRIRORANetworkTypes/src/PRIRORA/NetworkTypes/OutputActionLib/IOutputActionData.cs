namespace PRIRORA.NetworkTypes.OutputActionLib
{
    /// <summary>
    /// Data that an output action sends when it fires, such as a set of GPOs. Output actions sort
    /// on it, so it is comparable.
    /// </summary>
    public interface IOutputActionData : System.IComparable
    {
    }
}
