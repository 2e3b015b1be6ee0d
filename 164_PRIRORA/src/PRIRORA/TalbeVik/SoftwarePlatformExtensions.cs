/*
 * Classifies SoftwarePlatform values. Windows and WindowsEmbedded count as Windows variants, and
 * only MacOS counts as macOS.
 */
namespace PRIRORA.TalbeVik
{
    public static class SoftwarePlatformExtensions
    {
        public static bool IsWindowsVariant(this SoftwarePlatform softwarePlatform)
        {
            switch (softwarePlatform)
            {
                case SoftwarePlatform.Windows:
                case SoftwarePlatform.WindowsEmbedded:
                {
                    return true;
                }

                // Every other value, including Unset and any member not listed here, returns false
                // from both methods.
                default:
                {
                    return false;
                }
            }
        }

        public static bool IsMacOS(this SoftwarePlatform softwarePlatform)
        {
            switch (softwarePlatform)
            {
                case SoftwarePlatform.MacOS:
                {
                    return true;
                }

                default:
                {
                    return false;
                }
            }
        }
    }
}
