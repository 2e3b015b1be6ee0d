/*
 * Writes rows of text cells to a file as comma-separated lines, quoting a cell only when it
 * contains a comma, double quote, carriage return or line feed. The StreamWriter is opened in the
 * constructor and held for the object's lifetime, so callers must dispose the writer to flush and
 * close the file.
 */
namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class CsvDataWriter : IDisposable
    {
        private readonly char[] quotedChars = new char[] { ',', '"', '\r', '\n' };

        private const char Delimiter = ',';
        private readonly StreamWriter writer;

        /// <summary>
        /// With forceOverwrite set, an existing file is deleted before the StreamWriter opens the
        /// path.
        /// </summary>
        public CsvDataWriter(string filePath, bool forceOverwrite)
        {
            if (forceOverwrite && File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            writer = new StreamWriter(filePath);
        }

        public void WriteRowData(IEnumerable<string> rowData)
        {
            if (rowData == null)
            {
                throw new ArgumentNullException(nameof(rowData));
            }

            // All cells are escaped before anything is written, so an exception while enumerating
            // rowData leaves no partial line in the file.
            string[] rowDataArray = rowData.Select(PrepareCellData).ToArray();

            for (int i = 0; i < rowDataArray.Length; i++)
            {
                // Delimiters go only between cells: three cells give two commas and no trailing
                // comma.
                if (i > 0)
                {
                    writer.Write(Delimiter);
                }

                writer.Write("{0}", rowDataArray[i]);
            }

            writer.WriteLine();
        }

        private string PrepareCellData(string cellData)
        {
            // Null and empty cells are written as is; a null writes nothing.
            if (!string.IsNullOrEmpty(cellData) && cellData.Any(NeedsQuoting))
            {
                cellData = cellData.Replace("\"", "\"\"");
                // Example: the cell a"b,c first becomes a""b,c and is then wrapped as "a""b,c".
                cellData = '\"' + cellData + '\"';
            }

            return cellData;
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// No finalizer calls this, so the file is flushed and closed only through Dispose.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                writer.Dispose();
            }
        }

        private bool NeedsQuoting(char c)
        {
            return quotedChars.Contains(c);
        }
    }
}
