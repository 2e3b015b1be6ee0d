/*
 * Holds the saved layer list and the tile-to-screen maps as data-contract members, and answers
 * which tile is on the first screen. Before deserializing, the on-screen array is seeded with a
 * single -1 sentinel. A stream that lacks that member therefore still leaves element 0 readable,
 * and GetTileIdOnFirstScreen then falls back to the single TileIdOnScreen value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Summary description for LayersMemento.
    /// </summary>
    [DataContract]
    public class LayersMemento : ProjectMemento
    {
        /// <summary>
        /// Marks slot 0 of TileIdsCurrentlyOnScreen as unset, which sends GetTileIdOnFirstScreen
        /// back to TileIdOnScreen.
        /// </summary>
        private const int DefaultTileIdsOnFirstScreen = -1;

        // Layer variables
        private List<LayerMetadata> _layers;

        // Tile Maps
        private int _tileIdOnScreen;
        private Dictionary<int, int> _tileIdToRegular;
        private Dictionary<int, SwapMetaData> _tileIdToSwapMetaData;
        private int[] _tileIds;

        public LayersMemento()
		{
        }

        //layers
        [DataMember]
        public List<LayerMetadata> Layers
        {
            get { return _layers; }
            set { _layers = value; }
        }

        #region tile maps

        [DataMember]
        public int TileIdOnScreen
        {
            get { return _tileIdOnScreen; }
            set { _tileIdOnScreen = value; }
        }

        [DataMember]
        public Dictionary<int, int> TileIdToRegular
        {
            get { return _tileIdToRegular; }
            set { _tileIdToRegular = value; }
        }

        [DataMember]
        public Dictionary<int, SwapMetaData> SwapMetaDataDictionary
        {
            get { return _tileIdToSwapMetaData; }
            set { _tileIdToSwapMetaData = value; }
        }

        [DataMember]
        public int[] TileIdsCurrentlyOnScreen
        {
            get { return _tileIds; }
            set { _tileIds = value; }
        }

        #endregion

        /// <summary>
        /// Get the Tile Id displayed on the first screen of the router
        /// </summary>
        /// <returns></returns>
        public int GetTileIdOnFirstScreen()
        {
            // Needs a non-null, non-empty array. For example, {-1} with TileIdOnScreen 7 gives 7,
            // while {4, 5} gives 4.
            if (TileIdsCurrentlyOnScreen[0] == DefaultTileIdsOnFirstScreen)
            {
                return TileIdOnScreen;
            }

            return TileIdsCurrentlyOnScreen[0];
        }

        /// <summary>
        /// Determines if the ProjectMemento contains the TileId specified.
        /// </summary>
        /// <param name="id">The tile Id.</param>
        /// <returns></returns>
        public bool OnScreenIdsContains(int id)
        {
            // Matches either the array or the single value; while the {-1} sentinel is in place,
            // an id of -1 also matches.
            return TileIdsCurrentlyOnScreen.Contains(id) || TileIdOnScreen.Equals(id);
        }

        /// <summary>
        /// Runs before data members are read, so a stored TileIdsCurrentlyOnScreen replaces this
        /// default.
        /// </summary>
        [OnDeserializing]
        private void PublishPackage(StreamingContext context)
        {
            TileIdsCurrentlyOnScreen = new[] { DefaultTileIdsOnFirstScreen };
        }
    }
}
