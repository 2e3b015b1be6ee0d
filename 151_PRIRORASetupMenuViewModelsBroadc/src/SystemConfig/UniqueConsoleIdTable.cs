/*
 * A two-column string table of hardware identity pairs, with one appended row for each
 * HardwareInformationItem.
 */
using PRIRORA.RalneRen.Platform;
using PRIRORA.UtilsLib;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig
{
    public class UniqueConsoleIdTable : ObservableDataTable
    {
        #region Constructors

        public UniqueConsoleIdTable()
        {
            Columns.Add(IdName, typeof(string));
            Columns.Add(Id, typeof(string));
        }

        #endregion

        #region Constants

        public const string IdName = "IdName";
        public const string Id = "Id";

        #endregion

        #region Methods

        /// <summary>
        /// Name and Value are copied into the IdName and Id cells. Nothing is deduplicated, so a
        /// repeated item gives a repeated row.
        /// </summary>
        internal void SaveConfig(HardwareInformationItem informationItem)
        {
            var item = NewRow();
            item[IdName] = informationItem.Name;
            item[Id] = informationItem.Value;
            Rows.Add(item);
        }

        #endregion
    }
}
