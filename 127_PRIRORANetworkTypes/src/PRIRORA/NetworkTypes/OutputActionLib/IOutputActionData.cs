namespace PRIRORA.NetworkTypes.OutputActionLib
{
    /// <summary>Data that an output action sends when it fires, such as a set of GPOs.</summary>
    public interface IOutputActionData
    {
    }
}
