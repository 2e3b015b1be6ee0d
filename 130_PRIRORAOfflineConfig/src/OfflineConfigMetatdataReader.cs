/*
 * Maps file extensions to offline-config client types for the file browser. SetMappingData
 * replaces the whole mapping list. A file whose extension matches an entry gets
 * OfflineConfigFileMetadata naming that client, and anything else falls back to the base reader.
 * Extensions are stored without the leading dot, which the list methods add back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.FileAssignerArgs.Display.Metadata;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.UtilsLib;

namespace PRIRORA.OfflineConfig
{
	internal class OfflineConfigMetatdataReader : FileMetadataReader
	{
		internal class AssociationData
		{
			public ClientDataType ClientType { get; set; }
			public string FileExtension { get; set; }
			public string Name { get; set; }
		}

		public OfflineConfigMetatdataReader()
		{
		}

		protected override string GetNameWithoutExtensions(string itemName)
		{
			// Strips only the last extension.
			return itemName.GetNameWithoutFinalExtension();
		}

		protected override string GetSystemTemplatesDirPath()
		{
			return ProcessUtil.ExecutableDirectory;
		}

		protected override FileMetadata GetFileMetadata(DirItem item)
		{
			string path = item.ItemFullPath;
			try
			{
				string extn = System.IO.Path.GetExtension(path);
				if (!string.IsNullOrWhiteSpace(extn))
				{
					// Path.GetExtension includes the dot, so EndsWith compares '.abc' against a
					// stored 'abc', and the first matching entry wins.
					var clientData = m_associationData.FirstOrDefault(d => extn.EndsWith(d.FileExtension));
					if (clientData != null)
					{
						var offlineConfigFileMetadata = new OfflineConfigFileMetadata() { ClientType = clientData.ClientType, ClientName = clientData.Name };
						GetDisplayName(offlineConfigFileMetadata, path);
						return offlineConfigFileMetadata;
					}
				}
				return base.GetFileMetadata(item);
			}
			catch (Exception)
			{
				// Any failure, including mapping data not yet set, yields the base metadata
				// instead of an error.
				return base.GetFileMetadata(item);
			}
		}

		private List<AssociationData> m_associationData;

		public void SetMappingData( List<AssociationData> data )
		{
			m_associationData = data;
		}

		public List<string> GetClientFileExtensions()
		{
			return m_associationData.Select(d => '.' + d.FileExtension).ToList();
		}

		public List<Tuple<ClientDataType, string>> GetAvailableClientTypesAndExtns()
		{
			return m_associationData.Select(data => new Tuple<ClientDataType, string>(data.ClientType, '.' + data.FileExtension)).ToList();
		}

		public string GetFileExtensionForClientType( ClientDataType type )
		{
			var data = m_associationData.FirstOrDefault(d => d.ClientType == type);
			if (data != null)
			{
				return data.FileExtension;
			}
			// Reached when no entry has this type; export catches it as a failed command.
			throw new InvalidOperationException("No client data registered for this data type.");
		}
	}
}
