namespace PRIRORA.NetworkTypes.OfflineConfig
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public static class OfflineConfigCmdDataExtensions
    {
        /// <summary>
        /// The commands for a trace line, each as its data type and path; not verbose, only the path's file name.
        /// </summary>
        public static string AsString(this IEnumerable<OfflineConfigCmdData> cmdDatas, bool verbose)
        {
            return string.Join(", ", cmdDatas.Select(d => d.DataType + " " + (verbose ? d.FilePath : Path.GetFileName(d.FilePath))));
        }
    }
}
