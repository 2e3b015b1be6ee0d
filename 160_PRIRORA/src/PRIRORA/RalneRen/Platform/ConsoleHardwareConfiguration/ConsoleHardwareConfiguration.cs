using System;
using System.Globalization;
using System.Xml.Serialization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration
{
	using AssignerRegularity = NetworkTypes.AssignerRegularity;

	/// <summary>
	///  Configuration that we require or provide in relation to most Screens (or LCDs)
	/// </summary>
	[Serializable]
	public class ScreenConfig
	{
		/// <summary>
		///  Construct empty ScreenConfig
		/// </summary>
		public ScreenConfig()
		{
		}

		/// <summary>
		///  Construct and initialize ScreenConfig to the supplied arguments
		/// </summary>
		public ScreenConfig(ScreenType screenType, int row, int column)
		{
			ScreenType = screenType;
			Row	 = row;
			Column = column;
		}

		/// <summary>
		///  Get/set the ScreenType
		/// </summary>
		[XmlIgnore]
		public ScreenType ScreenType { get; set; }

		/// <summary>
		///  Used internally for XML serialization
		/// </summary>
		[XmlElement("ScreenType")]
		public string ScreenTypeString
		{
			// The enum is stored by name rather than by number, so reordering ScreenType members
			// does not change saved XML, but renaming one does.
			get { return ScreenType.ToString(); }
			// Enum.Parse is case-sensitive here and throws on a name that is not a ScreenType
			// member, so a bad XML value fails deserialization rather than defaulting.
			set { ScreenType = (ScreenType)Enum.Parse(typeof (ScreenType), value); }
		}

		/// <summary>
		///  Get/set the Row
		/// </summary>
		public int Row { get; set; }

		/// <summary>
		///  Get/set the Column
		/// </summary>
		public int Column { get; set; }
	}

	/// <summary>
	///  Configuration that we require or provide in relation to a Tile
	/// </summary>
	[Serializable]
	public class TileConfig
	{
		#region MaxConstants

		/// <summary>
		/// The maximum number of columns in a console with the WaterfallDisplay
		/// </summary>
		public const int MaxColumn = 15;

		#endregion MaxConstants

		/// <summary>
		///  Construct emprty TileConfig
		/// </summary>
		public TileConfig()
		{
		}

		/// <summary>
		///  Construct and initialize TileConfig to the supplied arguments
		/// </summary>
		public TileConfig(TileType tileType, string hexId, int row, int column, AssignerRegularity regularity,
			int regular, string name)
		{
			TileType   = tileType;
			// hexId must be bare hex digits: NumberStyles.HexNumber rejects a "0x" prefix, so
			// "0x1A" throws while "1A" gives 26.
			Id		   = int.Parse(hexId, NumberStyles.HexNumber);
			Row		   = row;
			Column	   = column;
			Regularity = regularity;
			Regular    = regular;
			Name	   = name;
		}

		/// <summary>
		/// Get/set the console tile name
		/// </summary>
		public string Name { get; set; }
	
		/// <summary>
		/// Get/Set the tile id from the position
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Get the Id as a 4 digit hex string
		/// </summary>
		public string HexId
		{
			// Formats Id as lower-case hex padded to four digits, e.g. Id 26 gives "0x001a"; an Id
			// above 0xffff gives more digits.
			get { return string.Format("0x{0:x4}", Id); }
		}

		/// <summary>
		///  Get/set the Row
		/// </summary>
		public int Row { get; set; }

		/// <summary>
		///  Get/set the Column
		/// </summary>
		public int Column { get; set; }

		/// <summary>
		///  Get/set the AssignerRegularity
		/// </summary>
		[XmlIgnore]
		public AssignerRegularity Regularity { get; set; }

		/// <summary>
		///  Used internally for XML serialization
		/// </summary>
		[XmlElement("Regularity")]
		public string RegularityString
		{
			get { return Regularity.ToString(); }
			// Throws on any name not in AssignerRegularity, so XML written with a renamed member
			// no longer loads.
			set { Regularity = (AssignerRegularity)Enum.Parse(typeof (AssignerRegularity), value); }
		}

		/// <summary>
		///  Get/set the Regular
		/// </summary>
		public int Regular { get; set; }

		/// <summary>
		///  Get/set the TileType
		/// </summary>
		[XmlIgnore]
		public TileType TileType { get; set; }

		/// <summary>
		///  Used internally for XML serialization
		/// </summary>
		[XmlElement("TileType")]
		public string TileTypeString
		{
			get { return TileType.ToString(); }
			// Same rule as the other enum strings: name-based and case-sensitive, throwing on
			// unknown names.
			set { TileType = (TileType)Enum.Parse(typeof (TileType), value); }
		}

		/// <summary>
		/// Format the object as a string.
		/// </summary>
		/// <returns>The object as a string</returns>
		public override string ToString()
		{		
			// Output is "HexId Regular TileType Name"; a null Name leaves a trailing space.
			return string.Format("{0} {1} {2} {3}", HexId, Regular, TileType, Name);	
		}
	}
}
