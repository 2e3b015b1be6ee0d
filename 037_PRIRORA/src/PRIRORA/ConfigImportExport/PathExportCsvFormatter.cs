/*
 * Writes exported path routing data to a CSV file: a fixed header row, then one row for each
 * channel of each path. Each row gives the path's display regular, the channel's input name, and
 * the device and patch details of its A and B inputs. Failures such as empty data, an existing
 * file or an unsupported path come back as a false return and a console message rather than an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using System.IO;
using PRIRORA.TalbeVik.Platform.FileSystem;


namespace PRIRORA.ConfigImportExport
{
    public class PathExportCsvFormatter
    {
        private readonly List<PathExportData> _pathExportData;
        private readonly string _saveFilePath;

        /// <summary>
        /// The column order here must match the indices that FormatRow fills, and its row array is
        /// sized from this list.
        /// </summary>
        private readonly string[] m_headerNames =
                    {  
                        "Channel",
                        "Name",
                        "Input A I/O",
                        "Input A Input",
                        "Input B I/O",
                        "Input B Input"
                    };

        public PathExportCsvFormatter(string filePath, List<PathExportData> data)
        {
            _pathExportData = data;
            _saveFilePath = filePath;
        }

        /// <summary>
        ///  Writes the path export data to the CSV file.
        ///  An existing file is only overwritten when forceOverwrite is set.
        /// </summary>
        public bool WriteToCsv(bool forceOverwrite)
        {
            if (!_pathExportData.Any())
            {
                Console.WriteLine("No data to write to CSV!");
                return false;
            }

            // With forceOverwrite false, an existing file is left untouched and the export fails.
            if (File.Exists(_saveFilePath) && !forceOverwrite)
            {
                Console.WriteLine("Cannot overwrite an existing CSV file!");
                return false;
            }

            // Exceptions from ProcessData, such as an unsupported path type, are caught below and
            // turned into a false result.
            try
            {
                using (var sw = new CsvDataWriter(_saveFilePath, forceOverwrite))
                {
                    sw.WriteRowData(m_headerNames);
                    ProcessData(sw);
                }

                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception {0}", e);
                return false;
            }
        }

        /// <summary>
        ///  Writes one row per channel of each exported path.
        /// </summary>
        private void ProcessData(CsvDataWriter sw)
        {
            foreach (var pathData in _pathExportData)
            {
                // Only MIX_MULTI and MIX_SINGLEINPUT paths can be exported, and only as
                // DualInputPathExportData; anything else aborts the whole write.
                if (pathData.Regularity != AssignerRegularity.MIX_MULTI &&
                    pathData.Regularity != AssignerRegularity.MIX_SINGLEINPUT)
                    throw new InvalidOperationException("Unknown PathExportData regularity");

                var singleInputPathExportData = pathData as DualInputPathExportData;
                if (singleInputPathExportData != null)
                {
                    // Writes one row per channel, so a path with FormatWidth 6 yields six rows
                    // that share the same Channel value.
                    for (int i = 0; i < singleInputPathExportData.FormatWidth; ++i)
                    {
                        var row = FormatRow(singleInputPathExportData, i);
                        sw.WriteRowData(row);
                    }
                }
                else
                {
                    throw new InvalidOperationException("Unknown PathExportData sub-type.");
                }
            }
        }

        private IEnumerable<String> FormatRow(DualInputPathExportData pathData, int channelIndex)
        {
            var rowContents = new string[m_headerNames.Length];
            rowContents[0] = pathData.DisplayRegular.ToString();
            // Both route info lists are indexed by channel, so each needs at least FormatWidth
            // entries.
            rowContents[1] = pathData.Input1RouteInfo[channelIndex].InputPathName;
            rowContents[2] = pathData.Input1RouteInfo[channelIndex].DeviceName;
            rowContents[3] = pathData.Input1RouteInfo[channelIndex].PatchInfo;
            rowContents[4] = pathData.Input2RouteInfo[channelIndex].DeviceName;
            rowContents[5] = pathData.Input2RouteInfo[channelIndex].PatchInfo;
            return rowContents;
        }
    }
}
