using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;
using ProtoBuf;

// ReSharper disable once CheckNamespace
namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// This class is here to load old-format binary project items.
    /// </summary>
    [ProtoContract, DataContract]
    public class LegacyProjectItemData : LoadableBinaryItemData
    {
        /// <summary>
        /// File extension for old version 1 project items. E.g. for "CueList", the file is named "CueList.xml"
        /// </summary>
        public const string Version1FileExtension = ".xml";

        #region Ctor

        /// <summary>
        /// Construct this object
        /// </summary>
        /// <param name="clientName">The name of the client owning the data, e.g. "Parameter Control"</param>
        /// <param name="dirName">The directory to store the data</param>
        /// <param name="itemFullPath">The full path name to the project item</param>
        public LegacyProjectItemData(string clientName, string dirName, string itemFullPath)
            : base(clientName, dirName, itemFullPath)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Temporary buffer for compressing the I/O configuration file. This must be set by an external party
        /// before calling <see cref="RequestLoad(string)"/>
        /// </summary>
        public Stream CompressionStream { get; set; }

		/// <summary>
		/// Data buffer into which the compressed file is loaded from disk. This must be set by an external party
		/// before calling <see cref="RequestLoad(string)"/>
		/// </summary>
		public MemoryStream MemStream { get; set; }

		#endregion

		#region Protected methods
		/// <summary>
		/// Load this node as an old-format project item.
		/// </summary>
		/// <param name="filePath">The file path for the project item to be loaded</param>
		protected override void LoadData(string filePath)
		{
			// The stored item path has no extension. The version 1 file is the path plus ".xml".
			filePath += Version1FileExtension;
			if (File.Exists(filePath))
			{
				using (Stream readStream = File.OpenRead(filePath))
				{
					try
					{
						// CompressionStream is expected to write its output into MemStream. Both
						// are flushed before MemStream is read, so buffered output is not lost.
						readStream.CopyTo(CompressionStream);
						CompressionStream.Flush();
						MemStream.Flush();
						Byte[] rawData = MemStream.ToArray();
						Data = MakeV1Data(filePath, rawData);
					}
					finally
					{
						// Both caller-supplied streams are disposed even on failure, so each must
						// be set again before another load.
						if (CompressionStream != null)
							CompressionStream.Dispose();
						if (MemStream != null)
							MemStream.Dispose();
					}
				}
			}
			else
				throw new FileNotFoundException("File for reading V1 data no longer exists!");
		}

		/// <summary>
		/// Make the items in the v1 data 
		/// </summary>
		/// <param name="filePath">The full file path</param>
		/// <param name="rawData">The raw data loaded from disk</param>
		/// <returns>byte stream</returns>
		private Byte[] MakeV1Data(string filePath, Byte[] rawData)
		{
			var itemName = Path.GetFileNameWithoutExtension(filePath);
			// The raw bytes get a BinaryV1 memento header with version 1 and an upper bound of
			// Int32.MaxValue. The item name is taken from the file name without ".xml".
			return ClientDataHeader.MakeDataHeader(new ProjectItemMemento(null, GetItemName(itemName), itemName, 1, Int32.MaxValue, false), MementoSerializationScheme.BinaryV1).Concat(rawData).ToArray();
		}

		private string GetItemName(string cllItemName)
		{
			// Legacy file names are mapped to display names, for example "CueList" becomes "Cue
			// List". Unknown names pass through unchanged.
			if (cllItemName == "IOConfiguration")
				return "IO Configuration";
			if (cllItemName == "CueList")
				return "Cue List";
			return cllItemName;
		}
        #endregion
    }
}
