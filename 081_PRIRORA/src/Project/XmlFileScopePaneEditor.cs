/*
 * Base for saving several proxy clients into the project temp directory. The constructor creates
 * one client saver per client, a metadata builder, and a file-system writer. DoTheWork runs every
 * saver, collects their output into the writer, runs the metadata builder, adds its output, and
 * only then runs the writer. It finishes by logging a Save entry with the client tag names.
 * Subclasses add notes through UpdatePath before calling the base DoTheWork.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.TempestUtils;
using System.IO;

// ReSharper disable InconsistentNaming

namespace Project{
    internal abstract class XmlFileScopePaneEditor : WorkElement
	{
		private readonly WorkElement saveToFileSystem;
		private readonly WorkElement createMetadata;

		/// <summary>
		/// Created once in the constructor, one per client in ClientsToSave order.
		/// </summary>
		private readonly List<MenuContextPaneEditor> clientSavers = new List<MenuContextPaneEditor>();

		/// <summary>
		/// The savers and the metadata client list come from the value passed to the constructor,
		/// so assigning a new list later changes only the tag names logged at the end.
		/// </summary>
		public List<ProxyClient> ClientsToSave { get; set; }

		protected XmlFileScopePaneEditor(int identifier, string description, List<ProxyClient> clientsToSave, System.Threading.ThreadPriority? priority = null) : base(identifier, description, priority)
		{
			ClientsToSave = clientsToSave;
			CreateClientSavers();

			createMetadata = new WindowEditorPaneEditor(this, "Create file metadata for save",
				SystemFilePaths.ProjectTempDir,
				ClientsToSave.Select(client => client.Details).ToList());

			saveToFileSystem = new GroupPaneEditor(this, SystemFilePaths.ProjectTempDir, priority);
		}

		protected override void DoTheWork()
		{
			// Every saver finishes before any output is collected, so client output is grouped by
			// saver in list order.
			clientSavers.ForEach(saver => saver.Run());
			clientSavers.ForEach(CollectClientOutput);
			createMetadata.Run();

			// The metadata wrappers must be in the writer's input before it runs, or they would
			// not be saved.
			saveToFileSystem.InputData.AddRange(createMetadata.OutputData);

			saveToFileSystem.Run();

			List<string> list = ClientsToSave.Select(client => client.Details.TagName)
				.ToList();

			FeedbackData.Add(new ClientModificationLogData
			{
				ModificationType = Modification.Save,
				DataModificationTime = System.DateTime.Now,
				ModifiedClientNames = list
			});
		}

		/// <summary>
		/// Adds the notes as an extra input to the file-system step. This only has an effect if it
		/// is called before DoTheWork runs that step.
		/// </summary>
		protected void UpdatePath(string notes)
		{
			ArchiveNotesWrapper archiveNotesWrapper = new ArchiveNotesWrapper
			{
				Notes = new ArchiveNotes { UserEditableNotes = notes }
			};

			saveToFileSystem.InputData.Add(archiveNotesWrapper);
		}

		private void CreateClientSavers()
		{
			foreach (var element in ClientsToSave)
			{
				// When a folder named after the client's tag already exists in the temp directory,
				// only modified items are saved; otherwise everything is saved. Example: with
				// ProjectTempDir/ClientA present, ClientA gets SaveModified.
				SaveRequestDataMode saveMode = Directory.Exists(Path.Combine(SystemFilePaths.ProjectTempDir, element.Details.TagName))
					? SaveRequestDataMode.SaveModified
					: SaveRequestDataMode.SaveAll;

				clientSavers.Add(new MenuContextPaneEditor(this, $"Save proxy client {element.Details}", element, saveMode));
			}
		}

		private void CollectClientOutput(MenuContextPaneEditor saver) => saveToFileSystem.InputData.AddRange(saver.OutputData);
	}
}
