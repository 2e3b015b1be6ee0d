/*
 * Maps a legacy two-value soft-key group enum onto SoftKeyGroupId, and defines a data-contract
 * memento for soft-key slot assignments and slot names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;

#pragma warning disable 1591

namespace PRIRORA.FrontPanel.AssignerConfig
{
    /// <summary>
    /// Handles the soft key functions and clients associated with the specified group
    /// </summary>
    public class TilesSoftKeyFunctionGroupManager
    {
        public enum Groups
        {
            MuteUser = 0,
            Menu = 1,
        }

        /// <summary>
        /// MuteUser maps to Tile and Menu maps to Menu; any other value raises an assertion and
        /// falls back to None.
        /// </summary>
        public static SoftKeyGroupId ConvertLegacyToCurrentGroups(Groups groups)
        {
            switch (groups)
            {
            case Groups.MuteUser:
                return SoftKeyGroupId.Tile;
            case Groups.Menu:
                return SoftKeyGroupId.Menu;
            default:
                UtilsLib.PriroraAssert.Assert(false);
                return SoftKeyGroupId.None;
            }
        }

        /// <summary>
        /// Both dictionaries are keyed by a legacy group paired with an integer, so each group has
        /// its own set of integer-keyed entries.
        /// </summary>
        [DataContract]
        public class TileSoftKeyFunctionGroupsMemento : ProjectMemento
        {
            [DataMember]
            public Dictionary<Tuple<Groups, int>, SoftKeyFunctionMenuItem> FunctionGroups { get; set; }

            [DataMember]
            public Dictionary<Tuple<Groups, int>, string> RenamedFunctionSlots { get; set; }
        }
    }
}
