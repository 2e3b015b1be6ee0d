using System.Text;

namespace PRIRORA.TalbeVik
{
    /// <summary>
    /// Print appends to the caller's builder; prefix defaults to empty.
    /// </summary>
    public interface IPerformsInit
    {
        string Name { get; }


        void PerformInit(InitParameters parameters);

        void Print(StringBuilder stringBuilder, string prefix = "");
    }
}
