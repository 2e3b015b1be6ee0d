/*
 * Reads a whole delimited text file into memory with the VisualBasic TextFieldParser, keeping one
 * string array per record, and wraps the rows in a CsvDataArray. A missing file, a file with no
 * records or any exception yields null, with the cause written to the console instead of thrown.
 */
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    public class CsvDataReader
    {
        private readonly string filePath;
        private readonly string delimiter;

        /// <summary>
        /// delimiterStr becomes the only field separator passed to SetDelimiters; the file is not
        /// opened until ReadDataFromFile.
        /// </summary>
        public CsvDataReader(string filePath, string delimiterStr = ",")
        {
            this.filePath = filePath;
            delimiter = delimiterStr;
        }

        public CsvDataArray ReadDataFromFile()
        {
            CsvDataArray csvDataArray = null;

            try
            {
                if (File.Exists(filePath))
                {
                    using (var tfp = new TextFieldParser(filePath)
                    {
                        TextFieldType = FieldType.Delimited
                    })
                    {
                        var csvDataLines = new List<string[]>();
                        tfp.SetDelimiters(delimiter);

                        // Each record is kept exactly as parsed, so rows may differ in field
                        // count.
                        while (!tfp.EndOfData)
                        {
                            csvDataLines.Add(tfp.ReadFields());
                        }

                        if (csvDataLines.Any())
                        {
                            csvDataArray = new CsvDataArray(csvDataLines);
                        }
                    }
                }
                else
                {
                    Console.WriteLine("Cannot find the CSV file: " + filePath);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception during read of CSV: " + ex);
            }

            return csvDataArray;
        }
    }
}
