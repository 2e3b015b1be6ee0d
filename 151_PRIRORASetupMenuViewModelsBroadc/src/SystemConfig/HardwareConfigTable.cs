/*
 * Lists console hardware as a four-column data table, with one row for each tile or screen giving
 * its type text, name and row and column address. Rows are only ever appended by the two
 * SaveConfig overloads. Nothing here clears or deduplicates rows, so saving the same config twice
 * gives two rows.
 */
using System.Data;
using System.Globalization;
using PRIRORA.GUIUtils;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig
{
    public class HardwareConfigTable : ObservableDataTable
    {
        #region Constructors

        public HardwareConfigTable()
        {
            Columns.Add(TypeColumn, typeof(string));
            Columns.Add(NameColumn, typeof(string));
            // Both address columns are typed int, so the Row and Column values assigned later must
            // convert to int.
            Columns.Add(RowAddressColumn, typeof(int));
            Columns.Add(ColAddressColumn, typeof(int));
        }

        #endregion

        #region Constants

        public const string TypeColumn = "Type";
        public const string NameColumn = "Name";
        public const string RowAddressColumn = "Row";
        public const string ColAddressColumn = "Col";

        #endregion

        #region Methods

        /// <summary>
        /// The Type cell holds the TileType turned into a string by EnumDescriptionConverter under
        /// the invariant culture, not the raw enum value.
        /// </summary>
        internal void SaveConfig(TileConfig tileConfig)
        {
            DataRow to = NewRow();
            to[TypeColumn] = EnumDescriptionConverter.Instance.Convert(tileConfig.TileType, typeof(string), typeof(TileType), CultureInfo.InvariantCulture);
            to[NameColumn] = tileConfig.Name;
            to[RowAddressColumn] = tileConfig.Row;
            to[ColAddressColumn] = tileConfig.Column;
            Rows.Add(to);
        }

        /// <summary>
        /// Screens have no name, so the Name cell is the empty string. Type is the screen type
        /// string with " Screen" appended, so a type string "X" gives "X Screen".
        /// </summary>
        internal void SaveConfig(ScreenConfig screenConfig)
        {
            DataRow to = NewRow();
            to[TypeColumn] = screenConfig.ScreenTypeString + " Screen";
            to[NameColumn] = "";
            to[RowAddressColumn] = screenConfig.Row;
            to[ColAddressColumn] = screenConfig.Column;
            Rows.Add(to);
        }

        #endregion
    }
}
