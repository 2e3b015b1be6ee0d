/*
 * Holds a text cell of the grid, used for level names in the first row and for the row labels in
 * the Level column; CellValue raises PropertyChanged only when the new text differs.
 */
using System;

namespace PRIRORA.AccessControl.ViewModel
{
    public class AccessLevelTableStringCell : AccessLevelTableCell
    {
        private string _cellValue;

        public AccessLevelTableStringCell(string value, int columnIndex, Guid columnGuid) 
            : base("string", columnIndex, columnGuid)
        {
            _cellValue = value;
        }

        public string CellValue
        {
            get { return _cellValue; }
            set
            {
                if (_cellValue.Equals(value))
                {
                    return;
                }
                _cellValue = value;
                OnPropertyChanged(nameof(CellValue));
            }
        }
    }
}
