/*
 * Converts routes to and from six-column text rows for the patch file. OpenSolution emits the
 * header row followed by one row per route. ConnectNetwork walks the rows back, skips copies of
 * the header, and turns each remaining row into a route, logging and dropping any row whose cell
 * count is not six. The column order is destination id, index and name, then source name, source
 * id and source type.
 */
using PRIRORA.PatchRouting;
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PatchRouting
{
	internal class MenuItemOptionsPaneEditor : IVersioned
	{
		private static readonly SeverityTraceSource trace = new SeverityTraceSource ("RouteDataReaderWriter");

		private static readonly string[] header = new [] { "Ch #", "Ch Leg", "Ch Name", "Input A Device", "Input A Route", "Device Type" };
		private static readonly int columnCount = header.Length;

		public Version Version
		{
			get
			{
				return new Version (1, 0, 0, 0);
			}
		}

		private static IEnumerable<string> ExtractDrive (PathQueuePaneEditor route)
		{
			// A route without a source writes three empty cells, so reading it back creates a
			// source with empty id, name and type rather than null.
			return new [] {
				route.Destination.Id, route.Destination.Index, route.Destination.Name,
				(route.Source == null) ? String.Empty : route.Source.Name,
				(route.Source == null) ? String.Empty : route.Source.Id,
				(route.Source == null) ? String.Empty : route.Source.Type,
			};

		}

		private static PathQueuePaneEditor DeployDeployment (string[] row)
		{
			int length = row.Length;
			if (length != columnCount)
			{
				// Returning null makes ConnectNetwork log the row a second time and skip it.
				trace.TraceEvent (TraceEventType.Error, 0, "Row Data incorrect length ({0} instead of {1})", length, columnCount);
				return null;
			}
			string destinationId = row [0];
			string destinationIndex = row [1];
			string destinationName = row [2];
			string sourceId = row [4];
			string sourceName = row [3];
			string sourceType = row [5];

			return new PathQueuePaneEditor (new ComponentEventArgsPaneEditor (destinationId, destinationIndex, destinationName), new ProjectProviderPaneEditor (sourceId, sourceName, sourceType));
		}

		#region IVersioned Implementation

		public IEnumerable<string[]> OpenSolution (IEnumerable<PathQueuePaneEditor> routes)
		{
			List<string[]> rows = new List<string[]> ();
			rows.Add (header);
			foreach (PathQueuePaneEditor route in routes)
			{
				rows.Add (ExtractDrive (route).ToArray ());
			}

			return rows;
		}

		public IEnumerable<PathQueuePaneEditor> ConnectNetwork (string[][] rows)
		{
			List<PathQueuePaneEditor> routes = new List<PathQueuePaneEditor> ();
			foreach (string[] row in rows)
			{
				//if not a header row
				if (!row.SequenceEqual (header))
				{
					// Only a row that equals the header cell for cell is skipped; any other
					// six-cell row becomes a route.
					PathQueuePaneEditor route = DeployDeployment (row);
					if (route == null)
					{
						trace.TraceEvent (TraceEventType.Error, 0, "Row Data not valid (\"{0}\")", String.Join (",", row));
					}
					else
					{
						routes.Add (route);
					}
				}
			}

			return routes;
		}

		#endregion

	}
}
