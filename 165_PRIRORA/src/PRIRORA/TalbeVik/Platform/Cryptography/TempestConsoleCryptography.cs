using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.Platform.Cryptography
{
    /// <summary>
    /// The cryptography provider of a program on the console (Windows Embedded): the same
    /// encryption as on a PC, tracing under its own name.
    /// </summary>
    public class TempestConsoleCryptography : PcCryptography
    {
        public TempestConsoleCryptography()
            : base(new SeverityTraceSource("TempestConsoleCryptography", SourceLevels.Information))
        {
        }
    }
}
