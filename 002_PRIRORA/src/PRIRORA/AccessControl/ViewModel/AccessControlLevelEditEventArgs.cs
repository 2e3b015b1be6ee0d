using System;

namespace PRIRORA.AccessControl.ViewModel
{
    public class AccessControlLevelEditEventArgs : EventArgs
    {
        /// <summary>
        /// This marks that no column is chosen. The parameterless constructor pairs it with
        /// Guid.Empty, an empty name and false.
        /// </summary>
        public const int NoColumnSelected = -1;

        private readonly Guid id;
        private readonly string name;
        private readonly bool isColumnEditSelected;
        private readonly int columnIndex;

        /// <summary>
        /// The value parameter is exposed as IsColumnEditSelected.
        /// </summary>
        public AccessControlLevelEditEventArgs(Guid id, string name, bool value, int columnIndex)
        {
            this.id = id;
            this.name = name;
            isColumnEditSelected = value;
            this.columnIndex = columnIndex;
        }

        public AccessControlLevelEditEventArgs() : this(Guid.Empty, string.Empty, false, NoColumnSelected) { }

        public Guid AccessControlLevelGuid => id;

        public string AccessControlLevelName => name;

        public bool IsColumnEditSelected => isColumnEditSelected;

        public int AccessControlLevelColumnIndex => columnIndex;

    }
}
