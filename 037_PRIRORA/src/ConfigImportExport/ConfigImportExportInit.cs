namespace ConfigImportExport
{
    using System;
    using Options;
    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.TalbeVik.Platform;
    using PRIRORA.TalbeVik.Platform.FileSystem;
    using PRIRORA.UtilsLib;


    /// <summary>
    /// Takes a string and keeps nothing, so applying it records no data.
    /// </summary>
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }

    /// <summary>
    /// FileMetadataReader that can read csv files.
    /// </summary>
    internal class CsvMetadataReader : FileMetadataReader
    {
        /// <summary>
        /// constructor
        /// </summary>
        public CsvMetadataReader()
        {
        }

        /// <summary>
        /// Gets the item name without its final extension.
        /// </summary>
        protected override string GetNameWithoutExtensions(string itemName)
        {
            // Only the last extension is removed, so "a.b.csv" is shown as "a.b".
            return itemName.GetNameWithoutFinalExtension();
        }

        /// <summary>
        /// Gets the directory containing system templates.
        /// </summary>
        protected override string GetSystemTemplatesDirPath()
        {
            // System templates are looked up beside the running executable.
            return ProcessUtil.ExecutableDirectory;
        }

        /// <summary>
        /// Gets the metadata (including icons) for the specified file.
        /// </summary>
        protected override FileMetadata GetFileMetadata(DirItem item)
        {
            var fullPath = item.ItemFullPath;
            // The match is case-sensitive, so a file ending ".CSV" falls through to the base
            // reader.
            if (fullPath.EndsWith(".csv"))
            {
                // The file is parsed in full each time its metadata is read, so large files cost a
                // full read.
                CsvDataArray data = new CsvDataReader(fullPath, ",").ReadDataFromFile();
                // A null result from the reader is reported as an invalid file rather than thrown.
                var  csvStr = data != null ? "CSV data with " + data.NumRows + " rows" : "Invalid CSV file";
                var md = new CsvFileMetadata
                {
                    FullPath = fullPath,
                    CsvData = data,
                    UserInfoStr = csvStr,
                };
                // The display name is set on the metadata before it is returned, as the name
                // creator reads ItemMetaData.DisplayName.
                GetDisplayName(md, fullPath); 
                return md;
            }

            return base.GetFileMetadata(item);
        }
    }
}
