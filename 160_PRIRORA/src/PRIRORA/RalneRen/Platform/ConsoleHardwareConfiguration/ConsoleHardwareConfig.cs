using System;
using System.Linq;
using System.Text;

using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration
{
    /// <summary>
    /// This class holds the description of a console hardware that comes from databse.
    /// </summary>
    public class ConsoleHardwareConfig : FileSerializableObject<ConsoleHardwareConfig>, IXmlDeserializationCallback
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConsoleHardwareConfig()
        {

        }

        /// <summary>
        /// The follow detail constructor.
        /// </summary>
        /// <param name="tiles">
        /// The tiles.
        /// </param>
        /// <param name="screens">
        /// The screens.
        /// </param>
        /// <param name="followDetailTileId">
        /// The follow detail tile id.
        /// </param>
        public ConsoleHardwareConfig(TileConfig[] tiles, ScreenConfig[] screens, int? followDetailTileId)
        {
            // The arrays are stored as given, not copied, and may be null; the debug output
            // handles a null Tiles or Screens.
            Tiles = tiles;
            Screens = screens;
            FollowDetailTileId = followDetailTileId;
        }

        #region Public properties

        /// <summary>
        /// This is the list of tiles contained in the console.
        /// </summary>
        public TileConfig[] Tiles { get; set; }

        /// <summary>
        /// This is the list of screens contained in the console.
        /// </summary>
        public ScreenConfig[] Screens { get; set; }

        /// <summary>
        /// Gets or sets the TileID that rules which tile is good to follow for clients
        /// </summary>
        public int? FollowDetailTileId { get; set; }

        #endregion Public properties

        #region IXmlDeserializationCallback implementation

        /// <summary>
        /// Callback on which object can react (i.e. resolve v
        /// references between sub objects). 
        /// Is only to be called after deserializing Object via DeserializeXml() and not via XmlSerializer, the callback will not be triggered if deserializing via XmlSerializer.
        /// </summary>
        /// <param name="serializer">if not null it was used in the deserialization</param>
        public void OnXmlDeserialization(object serializer)
        {
        }
        #endregion IXmlDeserializationCallback implementation

        #region Debugging

        /// <summary>
        /// This returns a string of all the configs for screens and tiles.
        /// </summary>
        /// <returns>String of configs for tiles and screens.</returns>
        public string GetStringOfScreensAndTiles()
        {
            StringBuilder outString = new StringBuilder();
            outString.AppendLine("Console Hardware Config:");

            // A null array and an empty array both print "No Screens", so the output does not tell
            // them apart.
            if (Screens == null || !Screens.Any())
            {
                outString.AppendLine("No Screens");
            }
            else
            {
                foreach (ScreenConfig currentScreenConfig in Screens)
                {
                    outString.AppendLine("Screen:");
                    outString.AppendFormat("    Row {0}{1}", currentScreenConfig.Row, Environment.NewLine);
                    outString.AppendFormat("    Column {0}{1}", currentScreenConfig.Column, Environment.NewLine);
                    outString.AppendFormat("    Type {0}{1}", currentScreenConfig.ScreenType, Environment.NewLine);
                }
            }

            // Same rule for tiles: null or empty prints "No Tiles".
            if (Tiles == null || !Tiles.Any())
            {
                outString.AppendLine("No Tiles");
            }
            else
            {
               foreach (TileConfig currentTileConfig in Tiles)
               {
                   outString.AppendLine("Tile:");
                   outString.AppendFormat("    Row {0}{1}", currentTileConfig.Row, Environment.NewLine);
                   outString.AppendFormat("    Column {0}{1}", currentTileConfig.Column, Environment.NewLine);
                   outString.AppendFormat("    Name \"{0}\"{1}", currentTileConfig.Name, Environment.NewLine);
                   // HexId is printed as provided by TileConfig, while the follow detail id below
                   // is formatted here.
                   outString.AppendFormat("    Id {0}{1}", currentTileConfig.HexId, Environment.NewLine);
                   outString.AppendFormat("    Type {0}{1}", currentTileConfig.TileType, Environment.NewLine);
               } 
            }

            if (FollowDetailTileId.HasValue)
            {
                // The format gives lowercase hex padded to four digits, e.g. 26 prints as 0x001a
                // and 70000 as 0x11170; the nullable is boxed to its int value because HasValue
                // was checked.
                outString.AppendFormat("Follow Detail Tile ID: 0x{0:x4}{1}", FollowDetailTileId, Environment.NewLine);
            }
            else
            {
                outString.AppendLine("Follow Detail Tile ID: not set");
            }

            return outString.ToString();
        }

        #endregion Debugging
    }
}
