/*
 * Base for every cell object placed in the access-level grid. CellType is a fixed tag ("string",
 * "button" or "bool", set by the derived classes) that picks the cell kind; ColumnGuid ties the
 * cell to its level; ColumnIndex is a mutable position that the owning table rewrites whenever
 * columns move or are removed.
 */
using System;

namespace PRIRORA.AccessControl.ViewModel
{
    public abstract class AccessLevelTableCell : UIFramework.ViewModel
    {
        private readonly Guid _id;
        private readonly string _type;
        private int _index;
        private bool _hasPendingChanges;
        protected AccessLevelTableCell(string type, int columnIndex, Guid columnGuid)
        {
            _type = type;
            this.ColumnIndex = columnIndex;
            _id = columnGuid;
        }
        public string CellType => _type;
        public int ColumnIndex
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }
        public Guid ColumnGuid => _id;

        public bool HasPendingChanges
        {
            get { return _hasPendingChanges; }
            set
            {
                if (_hasPendingChanges == value)
                {
                    return;
                }
                _hasPendingChanges = value;
                OnPropertyChanged(nameof(HasPendingChanges));
            }
        }
    }
}
