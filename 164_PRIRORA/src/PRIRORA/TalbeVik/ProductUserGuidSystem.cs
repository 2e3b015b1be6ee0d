/*
 * Supplies a per-installation product user GUID that is loaded or created once, in the static
 * constructor, before first use. The value is read from ProductUserGuid.cfg in the config
 * directory. If the file is missing, unreadable or holds an empty GUID, an MD5 hash of the user
 * name, local time and tick count is computed and written back. Any failure is logged and leaves
 * ProductUserGuid either "" or a computed value that was never saved.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik
{
    public static class ProductUserGuidSystem
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("ProductUserGuidSystem", SourceLevels.Information);

        private const string ProductUserGuidConfigFile = "ProductUserGuid.cfg";

        static ProductUserGuidSystem()
        {
            try
            {
                if (!ReadFile())
                {
                    ComputeFile();
                    WriteFile();
                }
            }
            catch (Exception e)
            {
                // Errors from ComputeFile or WriteFile end up here. Errors from ReadFile are
                // caught inside it and return false.
                Trace.TraceEvent(TraceEventType.Error, "Unable to initialise user GUID with {0}", e);
            }
        }

        /// <summary>
        /// Static initializers run before the static constructor body, so "" is the value whenever
        /// loading and computing both fail.
        /// </summary>
        private static string UserGuid { get; set; } = "";

        public static string ProductUserGuid
        {
            get => UserGuid;
            private set => UserGuid = value;
        }

        private static bool ReadFile()
        {
            try
            {
                var puidPath = Path.Combine(SystemFilePaths.ConfigFileDir, ProductUserGuidConfigFile);
                if (File.Exists(puidPath))
                {
                    var data = FileSerializableObject<ProductUserGuidData>.DeserializeViaXmlSerializer(puidPath, null);
                    // A file that parses but has an empty GUID is treated as absent, and WriteFile
                    // overwrites it.
                    if (data != null && !string.IsNullOrEmpty(data.ProductUserGuid))
                    {
                        ProductUserGuid = data.ProductUserGuid;
                        return true;
                    }

                    return false;
                }

                return false;
            }
            catch (Exception e)
            {
                Trace.TraceEvent(TraceEventType.Error, "Unable to load product user GUID with {0}", e);

                return false;
            }
        }

        private static void ComputeFile()
        {
            ProductUserGuid = MD5Helpers.ComputeHash($"{Environment.UserName}{DateTime.Now.ToString(CultureInfo.InvariantCulture)}{Environment.TickCount}");
        }

        private static void WriteFile()
        {
            var puidPath = Path.Combine(SystemFilePaths.ConfigFileDir, ProductUserGuidConfigFile);
            FileSerializableObject<ProductUserGuidData>.SerializeViaXmlSerializer(ProductUserGuidData.Create(ProductUserGuid), puidPath, null);
        }
    }
}
