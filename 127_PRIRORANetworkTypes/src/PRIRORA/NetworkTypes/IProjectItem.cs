namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// A part of a program's state that is saved into the project (show file) and loaded back: the
    /// project client asks each registered item for its memento on save and hands it back on load.
    /// </summary>
    public interface IProjectItem
    {
        /// <summary>The item's name; it is not written to disk.</summary>
        string Name();

        /// <summary>The data file name, without extension.</summary>
        string FileName();

        int DataMajorVersion();

        int DataMinorVersion();

        /// <summary>Applies saved data; itemMemento is null when the project holds none for the item.</summary>
        void Load(ProjectItemMemento itemMemento);

        void WaitForLoadCompletion();

        /// <summary>Gives the item's data to save; null for an item that saves none.</summary>
        void Save(out ProjectItemMemento itemMemento);

        void ClearUnsavedDataFlag();

        bool UnsavedData();

        /// <summary>Restores the item's startup defaults.</summary>
        void Clear();

        void SafeShutdown();

        void WaitForSafeShutdownCompletion();

        /// <summary>Whether data of this major version can be loaded.</summary>
        bool CheckValidDataVersion(int major);
    }
}
