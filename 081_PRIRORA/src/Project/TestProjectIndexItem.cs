/*
 * Test project item that holds one string, tracks unsaved changes and writes console traces. Save
 * wraps the string in a nested data-contract memento inside a ProjectItemMemento that carries the
 * name, the file name, version 1.0 and the unsaved flag. Load reads the string back from such a
 * memento. SetStringToSave and Clear raise the unsaved flag, and only ClearUnsavedDataFlag lowers
 * it; neither Save nor Load changes it.
 */
using System;
using PRIRORA.NetworkTypes;

namespace Project
{
    class TestProjectIndexItem : IProjectItem
    {
        bool unsavedData;
        string stringToSave;
        readonly int itemIndex;

        public TestProjectIndexItem(int index)
        {
            Console.WriteLine("TestProjectIndexItem ctor called ({0})", index);
            itemIndex = index;
        }

        public void SetStringToSave(string stringInput)
        {
            stringToSave = stringInput;
            unsavedData = true;
        }

        public string GetSavedString()
        {
            return stringToSave;
        }

        public string Name()
        {
            // The name and the file name are both "Test#" followed by the index, for example
            // "Test#3" for index 3.
            return "Test#" + itemIndex;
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
            Console.WriteLine("TestProjectIndexItem.UnsavedData called for {0}, returning {1}", Name(), unsavedData);
            return unsavedData;
        }

        public void ClearUnsavedDataFlag()
        {
            unsavedData = false;
        }

        public void Save(out ProjectItemMemento itemMemento)
        {
            Console.WriteLine("TestProjectIndexItem.Save called for item index {0}", Name());
            var data = new TestIndexItemDataMemento();
            data.TestString = stringToSave;

            IProjectItem itemDescription = this;
            // The values are read through the interface reference. Because UnsavedData also logs,
            // each save writes two console lines.
            itemMemento = new ProjectItemMemento(data, itemDescription.Name(), itemDescription.FileName(),
                itemDescription.DataMajorVersion(), itemDescription.DataMinorVersion(), itemDescription.UnsavedData());
        }

        [System.Runtime.Serialization.DataContract]
        class TestIndexItemDataMemento : ProjectMemento
        {
            string stringLoaded;

            [System.Runtime.Serialization.DataMember]
            public string TestString
            {
                get { return stringLoaded; }
                set { stringLoaded = value; }
            }
        }

        public void Load(ProjectItemMemento itemMemento)
        {
            Console.WriteLine("TestProjectIndexItem.Load called for item index {0}", Name());

            // A null wrapper only produces a warning and leaves the current string unchanged,
            // while a null or wrongly typed inner memento throws.
            if (itemMemento == null)
            {
                Console.WriteLine("TestIndexItemDataMemento.Load(): Warning, null data.");
                return;
            }

            if (itemMemento.Memento == null)
                throw new NullReferenceException("Memento is null.");

            var memento = itemMemento.Memento as TestIndexItemDataMemento;

            if (memento == null)
                throw new InvalidCastException(String.Format("Memento is of type {0}, but expected {1}.",
                    itemMemento.Memento.GetType(), typeof(TestIndexItemDataMemento)));

            stringToSave = memento.TestString;
            Console.WriteLine("TestProjectIndexItem: got loaded value {0} for {1}", stringToSave, Name());
        }

        public void WaitForLoadCompletion()
        {
        }

        /// <summary> Clears the instance completely. </summary>
        public void Clear()
        {
            // Clearing counts as a change, so the item reports unsaved data afterwards.
            stringToSave = "";
            unsavedData = true;
        }

        void IProjectItem.SafeShutdown()
        {
        }

        void IProjectItem.WaitForSafeShutdownCompletion()
        {
        }

        bool IProjectItem.CheckValidDataVersion(int checkMajorVersion)
        {
            // Any major version up to this item's own version 1 is accepted, so 0 and 1 pass and 2
            // fails.
            return checkMajorVersion <= ((IProjectItem)this).DataMajorVersion();
        }
    }
}
