namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The effects rack elements (slots) are numbered on across the racks from 1; this gives the rack and the element
    /// in it of such a number. A broadcast console has 12 slots a rack, any other 16 (the setup menu's FX slot lists).
    /// </summary>
    public static class EffectsRackMap
    {
        public static int SlotsPerRack => global::Options.Options.IsBroadcastFamily ? 12 : 16;

        /// <summary>Rack and element from 1: with 12 slots a rack, regular 13 is rack 2, element 1.</summary>
        public static void GetRackAndRackElement(int regular, out int rack, out int rackElement)
        {
            rack = (regular - 1) / SlotsPerRack + 1;
            rackElement = (regular - 1) % SlotsPerRack + 1;
        }

        /// <summary>The slot regulars of a rack from 1, in order: with 12 slots a rack, rack 2 has 13 to 24 (the meter
        /// bridge setup's rack nodes, 151).</summary>
        public static System.Collections.Generic.IEnumerable<int> GetRackSlots(int rack)
        {
            for (int rackElement = 1; rackElement <= SlotsPerRack; rackElement++)
                yield return (rack - 1) * SlotsPerRack + rackElement;
        }
    }
}
