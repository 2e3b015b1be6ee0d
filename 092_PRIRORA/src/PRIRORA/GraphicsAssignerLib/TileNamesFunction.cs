/*
 * Pushes a list of tile number and name pairs out to displays as a tile-level assigner function
 * that takes no input.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    public class TileNamesFunction : AssignerFunction
    {
        public TileNamesFunction(string name)
            : base(name, AssignerRegularity.Tile, 0, 0, DisplayAs.NoDisplay, null, InputValidity.Invalid, OutputValidity.Valid, DisplayUnits.None, LedColourType.FixColour, true)
        { }

        public void SendTiles(List<Tuple<int, string>> tiles)
        {
            SendToDisplays(new TileNamesValueEventArgs(tiles));
        }

        /// <summary>
        /// Input is deliberately empty: the constructor marks input invalid, so values only flow
        /// outward through SendTiles.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
        }
    }
    
}
