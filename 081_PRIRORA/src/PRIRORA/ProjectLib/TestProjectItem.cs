/*
 * Keeps a set of integer indexes as one project item, with each index backed by a
 * TestProjectIndexItem child, and exposes it through the interpreter's Projects level. The REM and
 * ADD commands route to RemoveItem and AddItem, Set writes a string into every child, and SHOW
 * prints the status list from the project client. AddItem and RemoveItem change the map under
 * syncObject, mark the item dirty and ask the project client to add or remove the matching indexed
 * item. Save writes only the index keys into a memento, and Load rebuilds the children by calling
 * AddItem for each saved index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// Test project item.
    /// </summary>
    public class TestProjectItem : IProjectItem
    {
        /// <summary>
        /// Set by AddItem and RemoveItem, reported by UnsavedData and reset only by
        /// ClearUnsavedDataFlag; it is read and reset without taking syncObject.
        /// </summary>
        bool dirty = false;

        // This object is used for object locking
        object syncObject = new Object();

        // This maps item index to test project index item
        readonly Dictionary<int, IProjectItem> testItemMap = new Dictionary<int, IProjectItem>();

        // This data object holds serialization data for test project item
        [DataContract]
        class TestItemDataMemento : ProjectMemento
        {
            /// <summary>
            /// Holds only the child indexes and not any string set on the children, so a reload
            /// recreates each child as a new TestProjectIndexItem.
            /// </summary>
            [DataMember]
            public List<int> IndexItems
            {
                get
                {
                    return (indexItems);
                }
                set
                {
                    indexItems = value;
                }
            }

            List<int> indexItems;
        }

        // Constructor
        public TestProjectItem()
        {
            // The commands are registered in the constructor, so their handlers are bound to this
            // instance and its map.
            CmdLevel clTest = Singleton<Interp>.Instance.FindOrAddLevel("Projects", "Projects system");
            clTest.AddCmd(new Cmd("REM", "Remove test index item", RemoveTestItem, new MandatoryArgument("item index", "item index")));
            clTest.AddCmd(new Cmd("ADD", "Add test index item", AddTestItem, new MandatoryArgument("item index", "item index")));
            // Sends the value to every current child. Each map value is assumed to be a
            // TestProjectIndexItem, which holds because AddItem is the only place that
            // adds them.
            clTest.AddCmd(new Cmd("Set", "Set data on indexed items", SetItemValues, new MandatoryArgument("item value", "item value")));
            clTest.AddCmd(new Cmd("SHOW", "Show items", ShowItems));
        }

        void ShowItems()
        {
            IEnumerable<ItemStatusData> datalist = ((IProjectClient)Singleton<Project>.Instance.Client).GetAllProjectItemsStatus(false);
            foreach (ItemStatusData data in datalist)
            {
                Console.WriteLine("{0}", data);
            }
        }
        
        void AddTestItem(UserArgumentValues argValues)
        {
            int itemIndex = 0;
            argValues.GetInt32ValueForArgument("item index", out itemIndex);
            AddItem(itemIndex);
        }

        void RemoveTestItem(UserArgumentValues argValues)
        {
            int itemIndex = 0;
            argValues.GetInt32ValueForArgument("item index", out itemIndex);
            RemoveItem(itemIndex);
        }

        void SetItemValues(UserArgumentValues argValues)
        {
            string testVal = "";
            argValues.GetValueForArgument("item value", out testVal);

            foreach (KeyValuePair<int, IProjectItem> pair in testItemMap)
            {
                (pair.Value as global::Project.TestProjectIndexItem).SetStringToSave(testVal);
            }
        }

        /// <summary>
        /// Adds item to list
        /// </summary>
        /// <param name="itemIndex">Item index</param>
        public void AddItem(int itemIndex)
        {
            lock (syncObject)
            {
                // A repeated index is rejected with InvalidOperationException before anything
                // changes, so the map keeps one child per index.
                if (testItemMap.ContainsKey(itemIndex))
                {
                    throw new InvalidOperationException("Cannot add duplicate item");
                }

                global::Project.TestProjectIndexItem info = new global::Project.TestProjectIndexItem(itemIndex);

                // The child enters the map and dirty is set before the client request, so if that
                // request throws, the entry stays in the map.
                testItemMap.Add(itemIndex, info);

                dirty = true;

                Singleton<Project>.Instance.Client.RequestAddIndexedProjectItem(info);
            }
        }

        public void RemoveItem(int itemIndex)
        {
            lock (syncObject)
            {
                if (!testItemMap.ContainsKey(itemIndex))
                {
                    throw new InvalidOperationException("Cannot remove non-existent item");
                }

                IProjectItem item = testItemMap[itemIndex];

                // The client is asked to remove the child before the map entry goes; if that
                // request throws, the map and the dirty flag are left unchanged.
                Singleton<Project>.Instance.Client.RequestRemoveIndexedProjectItem(item);

                testItemMap.Remove(itemIndex);

                dirty = true;
            }
        }

        #region IProjectItem Members

        public string Name()
        {
            return ("Test#");
        }

        public string FileName()
        {
            return ("Test#");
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
            return dirty;
        }

        public void ClearUnsavedDataFlag()
        {
            dirty = false;

            Console.WriteLine("TestProjectItem.ClearUnsavedDataFlag called...");
        }

        public void Save(out ProjectItemMemento itemMemento)
        {
            lock (syncObject)
            {
                Console.WriteLine("TestProjectItem.Save called with {0} items in list", testItemMap.Count);
                TestItemDataMemento data = new TestItemDataMemento();

                // The keys are copied into a separate list owned by the memento; for a map holding
                // 3 and 7, the memento gets a two-element list in the dictionary's enumeration
                // order.
                int[] items = new int[testItemMap.Count];

                testItemMap.Keys.CopyTo(items, 0);

                data.IndexItems = items.ToList<int>();

                // UnsavedData() is read here, so the memento records whether changes were pending
                // at the moment of saving.
                itemMemento = new ProjectItemMemento(data, Name(), FileName(), DataMajorVersion(), DataMinorVersion(), UnsavedData());
            }
        }

        public void Load(ProjectItemMemento itemMemento)
        {
            Console.WriteLine("Load called...");
            // A null memento only prints a warning and leaves the map untouched, whereas a null or
            // wrongly typed inner memento throws below.
            if (itemMemento == null)
            {
                Console.WriteLine("TestItemDataMemento.Load(): Warning, null data.");
                return;
            }

            lock (syncObject)
            {
                if (itemMemento.Memento == null)
                {
                    throw (new NullReferenceException("Memento is null."));
                }

                TestItemDataMemento data = itemMemento.Memento as TestItemDataMemento;

                if (data == null)
                {
                    throw (new InvalidCastException(string.Format("Memento is of type {0}, but expected {1}.",
                        itemMemento.Memento.GetType(), typeof(TestItemDataMemento))));
                }

                // Each index goes through AddItem, so loaded items are reported to the client and
                // set dirty. An index already in the map, or listed twice, throws and stops the
                // loop with the earlier indexes already added.
                foreach (int itemIndex in data.IndexItems)
                {
                    Console.WriteLine("TestProjectItem.Load got TestProjectIndexItem {0}", itemIndex);
                    AddItem(itemIndex);
                }
            }
        }

        public void WaitForLoadCompletion()
        {
        }

        public void Clear()
        {
            lock (syncObject)
            {
                // The keys are copied first because RemoveItem changes the dictionary, and
                // changing a Dictionary while enumerating it throws.
                List<int> intlist = testItemMap.Keys.ToList<int>();
                Console.WriteLine("TestProjectItem.Clear called...");

                foreach (int key in intlist)
                {
                    // Each removal is also sent to the client, so clearing affects more than the
                    // local map.
                    RemoveItem(key);
                }

                testItemMap.Clear();
            }
        }

        #endregion

        #region IProjectItem Members


        void IProjectItem.SafeShutdown()
        {
        }

        void IProjectItem.WaitForSafeShutdownCompletion()
        {
        }

        #endregion

        #region IProjectItem Members


        public bool CheckValidDataVersion(int dataMajorVer)
        {
            // Accepts any major version up to the current one: with DataMajorVersion 1, data
            // versions 0 and 1 pass and 2 fails.
            return (dataMajorVer <= (this as IProjectItem).DataMajorVersion());
        }

        #endregion
    }
}
