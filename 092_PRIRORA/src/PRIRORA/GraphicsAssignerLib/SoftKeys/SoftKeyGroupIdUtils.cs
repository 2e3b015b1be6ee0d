using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GraphicsAssignerLib.SoftKeys
{
    /// <summary>
    /// Static lookup tables for soft-key groups. The group names, key counts and index remaps are
    /// fixed when the type first loads.
    /// </summary>
    public static class SoftKeyGroupIdUtils
    {
        #region Fields

        private static readonly SeverityTraceSource TheTrace = new SeverityTraceSource("SoftKeyGroupIdUtils", SourceLevels.Information);

        /// <summary>
        ///     Group to group name map.
        /// </summary>
        private static readonly Dictionary<SoftKeyGroupId, string> GroupNameMap =
            new Dictionary<SoftKeyGroupId, string>
            {
                { SoftKeyGroupId.MenuKeypadGroupId, "MenuKeypad" },
                { SoftKeyGroupId.MuteGroupId, "MuteUserKeys" },
                { SoftKeyGroupId.ChannelViewGroupId, "ChannelViewUserKeys" },
                { SoftKeyGroupId.Control512GroupId, "ControlUserKeys" },
                { SoftKeyGroupId.Master512GroupId, "MasterUserKeys" },
                { SoftKeyGroupId.SmallScreen256GroupId, "SmallScreen" },
                { SoftKeyGroupId.Ts300UserAGroupId, "Ts300UserA" },
                { SoftKeyGroupId.Ts300UserBGroupId, "Ts300UserB" },
                { SoftKeyGroupId.Ts300UserCGroupId, "Ts300UserC" }
            };

        //[SoftKeys-NumberOfKeys]
        /// <summary>
        ///     Group to number of soft keys map.
        /// </summary>
        private static readonly Dictionary<SoftKeyGroupId, int> NumberOfKeysMap =
            new Dictionary<SoftKeyGroupId, int>
            {
                { SoftKeyGroupId.Control512GroupId, 4 },
                { SoftKeyGroupId.Master512GroupId, 5 },

                // this was changed to keep consistent with button PRO configurator
                { SoftKeyGroupId.SmallScreen256GroupId, 10 },
                { SoftKeyGroupId.Ts300UserAGroupId, 5 },
                { SoftKeyGroupId.Ts300UserBGroupId, 8 },
                { SoftKeyGroupId.Ts300UserCGroupId, 8 },
                { SoftKeyGroupId.MuteGroupId, 9 },
                { SoftKeyGroupId.ChannelViewGroupId, 16 }
            };

        /// <summary>
        ///     maps softkey -> configuration index -> softkey index for those groups
        /// </summary>
        private static readonly Dictionary<Tuple<SoftKeyGroupId, int>, int>
            ConfigurationIndexMap = new Dictionary<Tuple<SoftKeyGroupId, int>, int>();

        /// <summary>
        ///     Stores the display names for soft keys for specific indices.
        /// </summary>
        private static readonly Dictionary<Tuple<SoftKeyGroupId, int>, string> DisplayNameMap =
            new Dictionary<Tuple<SoftKeyGroupId, int>, string>();

        #endregion Fields

        /// <summary>
        /// Runs once, before any other member of this type is used, so the remap tables are filled
        /// before the first lookup.
        /// </summary>
        static SoftKeyGroupIdUtils()
        {
            AdjustMenuKeypadMappings();
        }

        #region Properties

        /// <summary>
        ///     Gets a <see cref="SoftKeyGroupId" /> for each available soft key group
        /// </summary>
        public static SoftKeyGroupId[] ValidSoftKeyGroups => NumberOfKeysMap.Keys.ToArray();

        /// <summary>
        ///     Gets an <see cref="IEnumerable{SoftKeyGroupCount}" /> that contains the soft key groups and their corresponding
        ///     number of soft keys.
        /// </summary>
        public static IEnumerable<KeyValuePair<SoftKeyGroupId, int>> SoftKeyGroupCountEnumerable
            => NumberOfKeysMap;

        /// <summary>
        ///     Gets a <see cref="Dictionary{TKey,TValue}" /> that contains the mapping for <see cref="SoftKeyGroupId" />s and
        ///     their corresponding indices in a <see cref="List{Int32}" />
        /// </summary>
        /// <value>
        ///     The soft key slot indices.
        /// </value>
        public static Dictionary<SoftKeyGroupId, List<int>> SoftKeySlotIndices =>
            SoftKeyGroupCountEnumerable.ToDictionary(a => a.Key, a => Enumerable.Range(1, a.Value).ToList());

        #endregion

        #region Methods

        /// <summary>
        /// Throws KeyNotFoundException for a group that is not in the name map. Unlike
        /// NumberOfSoftKeys, there is no fallback here.
        /// </summary>
        public static string GetGroupName(SoftKeyGroupId group)
        {
            // this should be valid, otherwise all hell has broken loose
            string o = GroupNameMap[group];
            return o;
        }

        /// <summary>
        ///     Returns the number of soft keys for specified soft key group, otherwise returns 0 for invalid inputs.
        /// </summary>
        /// <param name="groupId">
        ///     <see cref="SoftKeyGroupId" />
        /// </param>
        /// <returns>[0, * ]</returns>
        public static int NumberOfSoftKeys(SoftKeyGroupId groupId)
        {
            // TryGetValue leaves this at 0 on a miss, so an unknown group reports zero keys
            // instead of throwing.
            int softKeyCount;

            // method is being used to data validation, so try to get key without raising exceptions
            if (!NumberOfKeysMap.TryGetValue(groupId, out softKeyCount))
            {
                // Only traced. Callers still get 0 and must treat it as "no keys".
                TheTrace.TraceEvent(TraceEventType.Error, 0,
                    "Unable to locate the number of soft keys for the group: {0}", groupId);
            }

            return softKeyCount;
        }

        /// <summary>
        ///     Maps a configuration index to a soft key index for the specified soft key group
        /// </summary>
        public static int GetSoftKeyIndexForConfigurationIndex(SoftKeyGroupId group, int configurationIndex)
        {
            // Only remapped pairs are stored. Everything else maps to itself, for example (group,
            // 3) gives 3.
            var key = Tuple.Create(group, configurationIndex);

            if (!ConfigurationIndexMap.ContainsKey(key))
            {
                // direct mapping
                return configurationIndex;
            }

            return ConfigurationIndexMap[key];
        }

        /// <summary>
        ///     Returns the display name for the specified soft key group and index
        /// </summary>
        public static string GetDisplayNameForIndex(SoftKeyGroupId group, int index)
        {
            // Display names fall back to the invariant-culture index, for example 7 gives "7",
            // independent of the current locale.
            var key = Tuple.Create(group, index);

            // defaulting to display the index as the name
            if (!DisplayNameMap.ContainsKey(key))
            {
                return index.ToString(CultureInfo.InvariantCulture);
            }

            return DisplayNameMap[key];
        }

        /// <summary>
        ///     Adjusts the index and display name mappings for the menu keypad group.
        /// </summary>
        private static void AdjustMenuKeypadMappings()
        {
            // MenuKeypadGroupId has a name entry but no key-count entry, so this check is false
            // and neither remap below is installed. Both lookups then fall back to direct mapping
            // for the keypad.
            if (ValidSoftKeyGroups.Contains(SoftKeyGroupId.MenuKeypadGroupId))
            {
                // Configuration index 10 is redirected to soft key 11, and key 11 below is shown
                // as "0".
                ConfigurationIndexMap[Tuple.Create(SoftKeyGroupId.MenuKeypadGroupId, 10)] = 11;

                DisplayNameMap[Tuple.Create(SoftKeyGroupId.MenuKeypadGroupId, 11)] = "0";
            }
        }

        #endregion Methods
    }
}
