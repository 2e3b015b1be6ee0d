/*
 * Holds one boolean cell of the access-level grid, used both for a level's Edit toggle and for
 * each per-feature permission. Feature records which of these the cell is, and CellValue raises
 * PropertyChanged whenever its value changes.
 */
using System;

namespace PRIRORA.AccessControl.ViewModel
{
    public class AccessLevelTableBoolCell : AccessLevelTableCell
    {
        private bool _cellValue;
        private string _feature;
        public AccessLevelTableBoolCell(bool value, int columnIndex, Guid columnGuid, string feature) : base("bool", columnIndex, columnGuid)
        {
            _cellValue = value;
            this.Feature = feature;
        }
        public bool CellValue
        {
            get
            {
                return _cellValue;
            }
            set
            {
                // An equal value returns early, so subscribers never get a change event for an
                // assignment that alters nothing.
                if (_cellValue == value)
                {
                    return;
                }
                _cellValue = value;
                OnPropertyChanged(nameof(CellValue));
            }
        }

        public string Feature
        {
            get
            {
                return _feature;
            }
            set
            {
                _feature = value;
            }
        }
    }
}
