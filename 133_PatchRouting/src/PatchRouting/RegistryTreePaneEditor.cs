using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PatchRouting
{
	internal static class RegistryTreePaneEditor
	{
		private static readonly SeverityTraceSource trace = new SeverityTraceSource ("PatchRoutingCsvDataArrayExtension");

		/// <summary>
		/// Finds the rows between a "[sectionName]" label and the next label of any kind. Example:
		/// label at row 2, next label at row 7 gives startRow 3, endRow 6. With no closing label,
		/// endRow is the last row.
		/// </summary>
		internal static bool SplitFunction (this CsvDataArray csv, string sectionName, out ushort startRow, out ushort endRow)
		{
			bool foundStart = false;
			startRow = 0;
			endRow = 0;
			for (ushort rowIndex = 0; rowIndex < csv.NumRows; rowIndex++)
			{
				string[] row = csv.Data [rowIndex];
					
				//If still looking for global start...
				if (!foundStart)
				{
					//and the first column matches the global start label...
					if (AspectManagerPaneEditor.ExitTemplate (row [0], sectionName))
					{
						//then we've found the start of the file + skip label + 1 row
						startRow = (ushort) Math.Min (rowIndex + 1, csv.NumRows - 1);
						foundStart = true;
					}
				}
				//if we've found the start of the global section, and the data matches the end label
				else if (AspectManagerPaneEditor.ExitTemplate (row [0]))
				{
					//then we've found the end of the file - so go back a row
					endRow = (ushort) Math.Max (rowIndex - 1, startRow);
					break;
				}

				endRow = rowIndex;
			}

			return foundStart;
		}

		/// <summary>
		/// Copies rows startRow..endRow into a new jagged array so later edits do not touch
		/// csv.Data.
		/// </summary>
		internal static bool ConnectDevice (this CsvDataArray csv, ushort startRow, ushort endRow, out string[][] rows)
		{
			rows = null;
			if (csv.NumRows <= startRow)
			{
				trace.TraceEvent (TraceEventType.Warning, 0, "No data in CSV Patch File");
				return false;
			}
			try
			{
				rows = new string [endRow - startRow + 1] [];
				for (ushort rowIndex = startRow; rowIndex <= endRow; rowIndex++)
				{
					int length = csv.Data [rowIndex].Length;
					rows [rowIndex - startRow] = new string [length];
					Array.Copy (csv.Data [rowIndex], 0, rows [rowIndex - startRow], 0, length);
				}
			}
			catch
			{
				trace.TraceEvent (TraceEventType.Error, 0, "Cannot extract CSV Patch Data");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads "key=value" rows from the first column; text after a second '=' is dropped.
		/// </summary>
		internal static IEnumerable<KeyValuePair<string, string>> ExtractDrive (this CsvDataArray csv, ushort startRow, ushort endRow)
		{
			Dictionary<string, string> values = new Dictionary<string, string> ();
			for (ushort rowIndex = startRow; rowIndex <= endRow; rowIndex++)
			{
				string[] row = csv.Data [rowIndex];
				//if data rows is not empty or comment
				if (row.Length >= 1)
				{
					//split
					string[] parts = row [0].Split ('=');
					if (parts.Length >= 2)
					{
						// A duplicate key throws from Dictionary.Add.
						values.Add (parts [0], parts [1]);
					}
				}
			}
			return values;
		}
	}
}
