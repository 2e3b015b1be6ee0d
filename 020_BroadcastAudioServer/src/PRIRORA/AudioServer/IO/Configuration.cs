/*
 * Declares a sealed configuration class with no state of its own. Its nested data-contract memento
 * extends ProjectMemento with an array of Blacklight card configurations for serialization.
 */
using System.Runtime.Serialization;

using PRIRORA.AssignerLib;
using PRIRORA.BulkIO;
using PRIRORA.StatusBarLib;
using PRIRORA.DraneNo;
using PRIRORA.Utils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice;

namespace PRIRORA.AudioServer.IO
{
	public sealed class Configuration
	{
		public Configuration()
		{
			
		}

		[DataContract]
		public class Memento: ProjectMemento
		{
			[DataMember]
			public CardConfiguration[] BlacklightCardConfigurations { get; set; }
		}
	}
}
