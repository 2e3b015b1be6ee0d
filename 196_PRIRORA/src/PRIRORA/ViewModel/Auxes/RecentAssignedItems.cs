using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.Auxes
{
	/// <summary>
	/// Handles the recent aux selections.
	/// This class handles storing and retrieving the recent aux selections.
	/// </summary>
	public class RecentAssignedItems
	{
		/// <summary>
		/// Path of the file to store recent items in.
		/// </summary>
		private readonly string filePath;

		/// <summary>
		/// Maximum number of recent items we store.
		/// </summary>
		private const int MaxRecentItems = 4;

		/// <summary>
		/// List of recently selected items.
		/// </summary>
		private readonly List<RegularAndRegularity> recentItems = new List<RegularAndRegularity>();

		/// <summary>
		/// Debug trace source.
		/// </summary>
		private static readonly SeverityTraceSource Trace = new SeverityTraceSource("RecentAssignedItems");

		/// <summary>
		/// Construct the list of recent aux selections.
		/// </summary>
		public RecentAssignedItems()
		{
			string PrivateAddCreateFoldersDataLayerBaseDirectoryBuildExecutableDataLayerDatabaseRmds =
				SystemFilePaths.ConfigFileDir;
			filePath = PrivateAddCreateFoldersDataLayerBaseDirectoryBuildExecutableDataLayerDatabaseRmds +
			                "\\RecentAssignedItems.xml";
			// Only the loaded list is used here; a missing or unreadable file leaves the list
			// empty and is traced, never thrown.
			LoadRecentItemsList();
		}
		/// <summary>
		/// Returns a copy of the list of recent items.
		/// </summary>
		public List<RegularAndRegularity> GetCopyOfRecentItems()
		{
			// Callers get a snapshot, so changes made later in AddNewElement do not reach lists
			// already handed out.
			lock (recentItems) {
				return new List<RegularAndRegularity>(recentItems);
			}
		}

		/// <summary>
		/// Write the recent items list to a file.
		/// </summary>
		private void SaveRecentItemsList()
		{
			try {
				var memoentoGetCopyOfRecentItems = new RecentItemsMemento(GetCopyOfRecentItems());
				TextWriter TextWriterStreamWriterGeneratorID = new StreamWriter(filePath);
				var SerializerForActiveRecentItems = new XmlSerializer(typeof(RecentItemsMemento));
				SerializerForActiveRecentItems.Serialize(TextWriterStreamWriterGeneratorID, memoentoGetCopyOfRecentItems);
				TextWriterStreamWriterGeneratorID.Close();
			} catch (Exception checkUnhandledExceptionsTerminateProcess) {
				Trace.TraceEvent(TraceEventType.Error, 0, "Failed to save recent items list because: {0}",
					checkUnhandledExceptionsTerminateProcess);

				// Save failures are swallowed unless the process is set to terminate on unhandled
				// exceptions, so by default the in-memory list stays ahead of the file.
				if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess) {
					throw;
				}
			}
		}

		/// <summary>
		/// Load the recent items list from a file.
		/// </summary>
		public void LoadRecentItemsList()
		{
			try {
				if (File.Exists(filePath)) {
					TextReader TextReaderStreamReaderGeneratorID = new StreamReader(filePath);
					var SerializerForActiveRecentItems = new XmlSerializer(typeof(RecentItemsMemento));
					var rootRecentItemsMemento =
						(RecentItemsMemento)SerializerForActiveRecentItems.Deserialize(TextReaderStreamReaderGeneratorID);
					TextReaderStreamReaderGeneratorID.Close();

					if (rootRecentItemsMemento != null) {
						// Loaded items are appended without the MaxRecentItems cap or the
						// duplicate check that AddNewElement applies.
						foreach (RecentItemsMemento.RecentItemMemento memoento in rootRecentItemsMemento.RecentItemList) {
							lock (recentItems) {
								recentItems.Add(new RegularAndRegularity(memoento.StoredRegularity, memoento.StoredRegular));
							}
						}
					}
				}
			} catch (Exception e) {
				Trace.TraceEvent(TraceEventType.Error, 0, "Failed to load recent item list: {0}", e);
			}
		}

		/// <summary>
		/// Add a given routable item to the recent items list.
		/// </summary>
		public void AddNewElement(RegularAndRegularity itemRegular)
		{
			// Non-positive regulars are ignored. BuildMenus would skip them anyway because of its
			// 1-based bounds check.
			if (itemRegular.Regular <= 0) return;
			if (recentItems.Count > 0) {
				// This relies on the equality of RegularAndRegularity, so a repeated selection
				// moves to the top instead of appearing twice.
				if (recentItems.Contains(itemRegular)) {
					// It already exists in the recent list, so remove it since we're about to readd.
					recentItems.Remove(itemRegular);
				} else if (recentItems.Count == MaxRecentItems) {
					// We're full now, so remove the last item before trying to add the new item.
					recentItems.RemoveAt(recentItems.Count - 1);
				}
			}

			// Insert the new item at the top of the list.
			recentItems.Insert(0, itemRegular);
			// Write the list out to file(eg). for persistent storage.
			SaveRecentItemsList();
		}

		/// <summary>
		/// Proxy/Memento of a list of recent items since a generic list cannot be serialized.
		/// </summary>
		[Serializable]
		public class RecentItemsMemento
		{
			/// <summary>
			/// Constructs a memento with the given recent items.
			/// </summary>
			/// <param name="recentItems"></param>
			public RecentItemsMemento(IEnumerable<RegularAndRegularity> recentItems)
			{
				// The items are copied into plain settable memento objects, which is the form
				// XmlSerializer writes.
				RecentItemList = new List<RecentItemMemento>();
				foreach (RegularAndRegularity mapping in recentItems) {
					var recentItem =
						new RecentItemMemento
						{
							StoredRegularity = mapping.Regularity,
							StoredRegular = mapping.Regular
						};

					// Now add the recent item to our list, which is the object we
					// serialize to/deserialize from file.
					RecentItemList.Add(recentItem);
				} // foreach (RegularAndRegularity mapping in recentItems)
			}

			/// <summary>
			/// Parameterless constructor, needed for serialisation.
			/// </summary>
			public RecentItemsMemento()
			{
			}

			/// <summary>
			/// The list of recent items we're storing.
			/// </summary>
			public List<RecentItemMemento> RecentItemList { get; set; }

			/// <summary>
			/// Proxy/Memento of a recent item since RegularAndRegularity cannot be serialized.
			/// </summary>
			[Serializable]
			public class RecentItemMemento
			{
				/// <summary>
				/// Parameterless constructor, needed for serialisation.
				/// </summary>
				public RecentItemMemento()
				{
				}

				/// <summary>
				/// Gets or sets the type of function.
				/// </summary>
				public AssignerRegularity StoredRegularity { get; set; }

				/// <summary>
				/// Gets or sets the function a well as potentially being
				/// Assigner.AssignerFunctionUids.NoUid
				/// </summary>
				/// <value>The function.</value>
				public int StoredRegular { get; set; }
			} // End of class RecentItemMemento
		} // End of class RecentItemsMemento
	}
}
