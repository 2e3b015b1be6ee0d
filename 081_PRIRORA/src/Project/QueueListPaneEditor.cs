/*
 * Implements a numbered project item, named "Test#" plus its index, that holds one string and sets
 * an unsaved flag when the string changes. It round-trips that string through a data-contract
 * memento wrapped in a ProjectItemMemento. Save packs the string with the item's name, file name,
 * version 1.0 and unsaved flag; Load reverses this after checking the memento's presence and type.
 * Progress is written to the console.
 */
namespace Project
{
    internal class QueueListPaneEditor :
        PRIRORA.NetworkTypes.IProjectItem
    {
        bool unsavedData;
        string testString;
        /// <summary>
        /// Fixes the name for the object's lifetime: 3 gives "Test#3", which the registry parses as
        /// index 3 under the parent "Test#".
        /// </summary>
        readonly int index;

        public QueueListPaneEditor
            (int index)
        {
            System.Console.WriteLine("TestProjectIndexItem ctor called ({0})",
                index);
            this.index = index;
        }

        /// <summary>
        /// Data-contract type carrying only TestString; Load rejects any other memento type.
        /// </summary>
        [System.Runtime.Serialization.DataContract] private class
            TestIndexItemDataMemento : PRIRORA.NetworkTypes.ProjectMemento
        {
            string testString;

            [System.Runtime.Serialization.DataMember]
            public string TestString
            {
                get { return testString; }
                set { testString = value; }
            }
        }

        /// <summary>
        /// Stores the value and marks the item unsaved.
        /// </summary>
        public void GeneratePlugin(
            string value)
        {
            testString = value;
            unsavedData = true;
        }

        public string ExtractPlugin()
        {
            return testString;
        }

        #region IProjectItem Members

        public string Name()
        {
            return "Test#" + index;
        }

        public string FileName()
        {
            return Name();
        }

        public int DataMajorVersion()
        {
            return 1;
        }

        public int DataMinorVersion()
        {
            return 0;
        }

        public bool UnsavedData()
        {
            System.Console.WriteLine(
                "TestProjectIndexItem.UnsavedData called for {0}, returning {1}",
                Name(), unsavedData);
            return unsavedData;
        }

        public void ClearUnsavedDataFlag()
        {
            unsavedData = false;
        }

        public void Save(out
            PRIRORA.NetworkTypes.ProjectItemMemento
            itemMemento)

        
        {
            System.Console.WriteLine(
                "TestProjectIndexItem.Save called for item index {0}", Name());
            TestIndexItemDataMemento tidm =
                new TestIndexItemDataMemento();
            tidm.TestString = testString;
            PRIRORA.NetworkTypes.IProjectItem
                projectItem = this;

            // The unsaved flag is read through UnsavedData(), so saving also logs it; Save itself
            // does not clear the flag.
            itemMemento = new
                PRIRORA.NetworkTypes.ProjectItemMemento(tidm, projectItem.Name(), projectItem.FileName(), projectItem.DataMajorVersion(),
                    projectItem.DataMinorVersion(), projectItem.UnsavedData());
        }

        public void Load(
            PRIRORA.NetworkTypes.ProjectItemMemento
            itemMemento)

        {
            System.Console.WriteLine(
                "TestProjectIndexItem.Load called for item index {0}", Name());
            // A null wrapper only produces a warning and keeps the current string, while a null
            // inner memento or a memento of another type throws.
            if (itemMemento == null)
            {
                System.Console.WriteLine(
                    "TestIndexItemDataMemento.Load(): Warning, null data.");
                return;
            }

            if (itemMemento.Memento == null)
            {
                throw new
                    System.NullReferenceException
                        ("Memento is null.");
            }

            TestIndexItemDataMemento tidm =
                itemMemento.Memento as TestIndexItemDataMemento;
            if (tidm == null)
            {
                throw new System.InvalidCastException(
                    string.Format(
                        "Memento is of type {0}, but expected {1}.",
                        itemMemento.Memento.GetType(),
                        typeof(TestIndexItemDataMemento)));
            }

            // Loading leaves the unsaved flag as it was.
            testString = tidm.TestString;
            System.Console.WriteLine(
                "TestProjectIndexItem: got loaded value {0} for {1}",
                testString, Name());
        }

        public void WaitForLoadCompletion()
        {
        }

        /// <summary>
        /// Clearing counts as a change, so the item becomes unsaved.
        /// </summary>
        public void Clear()
        {
            testString = "";
            unsavedData = true;
        }

        void PRIRORA.NetworkTypes.IProjectItem.
            SafeShutdown()
        {
        }

        void PRIRORA.NetworkTypes.IProjectItem.
            WaitForSafeShutdownCompletion()
        {
        }

        /// <summary>
        /// Accepts data of major version 1 or older, since DataMajorVersion is 1; the minor version
        /// is not checked.
        /// </summary>
        bool PRIRORA.NetworkTypes.IProjectItem.
            CheckValidDataVersion(int
                majorVersion)
        {
            return
                majorVersion <= ((PRIRORA.NetworkTypes.IProjectItem)this).DataMajorVersion();
        }

        #endregion
    }
}
