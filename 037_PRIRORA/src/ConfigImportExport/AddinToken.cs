/*
 * Builds file metadata for directory items. Items ending in ".csv" are parsed with a comma
 * delimiter into CSV metadata that holds the data and a row-count note, and all other items go to
 * the base reader. Templates come from the executable's directory.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.UtilsLib;

namespace ConfigImportExport
{
	class AddinToken : FileMetadataReader
	{
		public AddinToken() { }

		protected override string GetNameWithoutExtensions(string itemName)
		{
			return FileExtensionUtilsEx.GetNameWithoutFinalExtension(itemName);
		}

		protected override string GetSystemTemplatesDirPath()
		{
			return ProcessUtil.ExecutableDirectory;
		}

		protected override FileMetadata GetFileMetadata(DirItem item)
		{
			string itemPath = item.ItemFullPath;

			// The match is case-sensitive, so ".CSV" goes to the base reader.
			if (itemPath.EndsWith(".csv"))
			{
				CsvDataReader csvReader = new CsvDataReader(itemPath, ",");
				CsvDataArray csvData = csvReader.ReadDataFromFile();

				// A null parse still returns CSV metadata, marked invalid.
				string info = (csvData != null) ? "CSV data with " + csvData.NumRows.ToString() + " rows" : "Invalid CSV file";
				CsvFileMetadata result = new CsvFileMetadata()
				{
					FullPath = itemPath,
					CsvData = csvData,
					UserInfoStr = info
				};
				base.GetDisplayName(result, itemPath);
				return result;
			}

			return base.GetFileMetadata(item);
		}
	}
}
