/*
 * Stores process-wide hardware platform, software platform and macOS version values, each of which
 * can be overwritten at any time through its setter. The static constructor presets PC and Windows
 * when any of the listed Options family flags is set; otherwise the properties keep their enum
 * default values. InitFromProductHardwarePlatform derives both platforms from a product string and
 * then asserts that neither is Unset.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik
{
    public static class ProcessUtil
    {
        static ProcessUtil()
        {
            if (Options.Options.IsDanteControllerFamily ||
                Options.Options.IsNetworkIoUpdaterFamily ||
                Options.Options.IsXlDeskFirmwareUpdaterFamily ||
                Options.Options.IsExercisesFamily ||
                Options.Options.IsGroupSnoopFamily ||
                Options.Options.IsDanteDotNetTestFamily ||
                Options.Options.IsDanteUpdateTestFamily ||
                Options.Options.IsATestHarness)
            {
                SetHardwarePlatform(HardwarePlatform.PC);
                SetSoftwarePlatform(SoftwarePlatform.Windows);
            }
        }

        public static HardwarePlatform HardwarePlatform { get; private set; }
        public static void SetHardwarePlatform(HardwarePlatform hardwarePlatform)
        {
            HardwarePlatform = hardwarePlatform;
        }

        public static SoftwarePlatform SoftwarePlatform { get; private set; }
        public static string SoftwarePlatformString => SoftwarePlatform.ToString();
        public static void SetSoftwarePlatform(SoftwarePlatform softwarePlatform)
        {
            SoftwarePlatform = softwarePlatform;
        }

        public static MacOsVersion MacOsVersion { get; private set; }
        public static string MacOsVersionString => MacOsVersion.ToString();
        public static void SetMacOsVersion(MacOsVersion macOsVersion)
        {
            MacOsVersion = macOsVersion;
        }

        public static void InitFromProductHardwarePlatform(string productPlatform)
        {
            // The checks are case-insensitive substring tests, and "console" is tested before
            // "pc". So "PC Console" selects the console branch, and "Console MeterBridge" gives
            // TempestMeterBridge with WindowsEmbedded.
            if (productPlatform.IndexOf("console", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                if (productPlatform.IndexOf("meterbridge", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    SetHardwarePlatform(HardwarePlatform.TempestMeterBridge);
                }
                else
                {
                    SetHardwarePlatform(HardwarePlatform.TempestConsole);
                }
                SetSoftwarePlatform(SoftwarePlatform.WindowsEmbedded);
            }
            else if (productPlatform.IndexOf("pc", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                SetHardwarePlatform(HardwarePlatform.PC);
                SetSoftwarePlatform(SoftwarePlatform.Windows);
            }

            // If neither word matches, nothing is set, so earlier values from the static
            // constructor or the setters remain. The asserts fail only if a value is still Unset.
            // A null string throws at the first IndexOf.
            PriroraAssert.Assert(HardwarePlatform != HardwarePlatform.Unset, "Unable to infer the hardware platform.");
            PriroraAssert.Assert(SoftwarePlatform != SoftwarePlatform.Unset, "Unable to infer the software platform.");
        }
    }
}
