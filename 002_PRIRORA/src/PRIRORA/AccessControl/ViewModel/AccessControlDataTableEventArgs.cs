using System;

namespace PRIRORA.AccessControl.ViewModel
{
    /// <summary>
    /// The constructors are private, so instances come only from the static factories. Each factory
    /// fills just the fields that matter for its event kind.
    /// </summary>
    public class AccessControlDataTableEventArgs : EventArgs
    {
        #region Data Table Event Enum
        public enum DataTableEvent
        {
            Loaded, 
            ColumnAdded,
            ColumnDeleted,
            ColumnMoved,
            ColumnRenamed, 
        }
        #endregion

        #region Private Member Variables

        private readonly DataTableEvent eventType;
        /// <summary>
        /// Fields a factory does not set keep these defaults: empty names and false. Consumers
        /// therefore see no nulls unless a caller passes null.
        /// </summary>
        private readonly string columnName = string.Empty;
        /// <summary>
        /// This is meaningful only for ColumnMoved, and OldColumnName only for ColumnRenamed. For
        /// every other event they hold the defaults.
        /// </summary>
        private readonly bool columnMovedLeft = false;
        private readonly string oldColumnName = string.Empty;
        #endregion

        #region Private Constructors

        private AccessControlDataTableEventArgs(DataTableEvent eventType)
        {
            this.eventType = eventType;
        }

        private AccessControlDataTableEventArgs(DataTableEvent eventType, string columnName) : this(eventType)
        {
            this.columnName = columnName;
        }

        private AccessControlDataTableEventArgs(DataTableEvent eventType, string columnName, bool columnMovedLeft) : this(eventType, columnName)
        {
            this.columnMovedLeft = columnMovedLeft;
        }

        private AccessControlDataTableEventArgs(DataTableEvent eventType, string columnName, string oldColumnName) : this(eventType, columnName)
        {
            this.oldColumnName = oldColumnName;
        }


        #endregion

        #region Public Properties 

        public DataTableEvent AccessControlDataTableEvent => eventType;

        public string ColumnName => columnName;

        public bool ColumnMovedLeft => columnMovedLeft;

        public string OldColumnName => oldColumnName;

        #endregion

        public static AccessControlDataTableEventArgs CreateDataTableLoadedEventArgs()
        {
            return new AccessControlDataTableEventArgs(DataTableEvent.Loaded);
        }

        public static AccessControlDataTableEventArgs CreateColumnAddedEventArgs(string columnName)
        {
            return new AccessControlDataTableEventArgs(DataTableEvent.ColumnAdded, columnName);
        }

        public static AccessControlDataTableEventArgs CreateColumnDeletedEventArgs(string columnName)
        {
            return new AccessControlDataTableEventArgs(DataTableEvent.ColumnDeleted, columnName);
        }

        public static AccessControlDataTableEventArgs CreateColumnMovedEventArgs(string columnName, bool movedLeft)
        {
            return new AccessControlDataTableEventArgs(DataTableEvent.ColumnMoved, columnName, movedLeft);
        } 

        /// <summary>
        /// The new name goes into ColumnName and the previous name into OldColumnName, so the
        /// argument order matters.
        /// </summary>
        public static AccessControlDataTableEventArgs CreateColumnRenamedEventArgs(string newColumnName, string oldColumnName)
        {
            return new AccessControlDataTableEventArgs(DataTableEvent.ColumnRenamed, newColumnName, oldColumnName);
        }

    }
}
