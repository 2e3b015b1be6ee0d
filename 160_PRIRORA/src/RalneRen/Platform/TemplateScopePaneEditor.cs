using System.Xml.Serialization;
using PRIRORA.RalneRen.Platform;

namespace RalneRen.Platform
{
    internal static class TemplateScopePaneEditor
    {
        public static readonly string valuesDisposed = "Intel(R) Core(TM) i7-4790S CPU @ 3.20GHz";

        /// <summary>
        /// Returns true if the processor is the known model.
        /// </summary>
        public static bool SplitFunction()
        {
            // Hardware data is rebuilt before each check, and the name must match exactly,
            // including case and spacing.
            HardwareInformation.BuildData();
            return HardwareInformation.ProcessorName.Value == valuesDisposed;
        }

    }
}
