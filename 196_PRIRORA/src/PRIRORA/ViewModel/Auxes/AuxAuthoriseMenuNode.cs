/*
 * Wraps one menu item as a tree node that a view can bind to. Its children live in a private
 * observable collection, and views see them through a live read-only wrapper. AddChild is the only
 * way to add children, and each add raises CollectionChanged, which recomputes HasSubMenu and
 * notifies bindings. The display text is copied from the item once, at construction, and can then
 * be set on its own. IsEnabled and IsSelected are plain flags that notify on every set.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.Auxes
{
    public class AuxAuthoriseMenuNode : UIFramework.ViewModel
    {
        #region Private Fields

        private readonly AuxSelectionMenuItem item;

        /// <summary>
        /// Children are added only through AddChild, and nothing here removes them.
        /// </summary>
        private readonly ObservableCollection<AuxAuthoriseMenuNode> children;

        /// <summary>
        /// Starts false and changes only when the children collection raises a change.
        /// </summary>
        private bool hasSubMenu;

        private string displayString;

        private bool isEnabled;

        private bool isSelected;

        /// <summary>
        /// This wraps the children collection rather than copying it, so bound views see each node
        /// added later.
        /// </summary>
        private ReadOnlyObservableCollection<AuxAuthoriseMenuNode> readOnlyChildren;

        #endregion //Private Fields

        public AuxAuthoriseMenuNode(AuxSelectionMenuItem item)
        {
            // The node copies the item's DisplayName once and never reads it again, so later
            // changes to the item are not reflected. A null item throws here, before any field is
            // assigned.
            displayString = item.DisplayName;
            this.item = item;
            children = new ObservableCollection<AuxAuthoriseMenuNode>();
            ReadOnlyChildren = new ReadOnlyObservableCollection<AuxAuthoriseMenuNode>(children);

            // The subscription is made after the empty collection exists, so HasSubMenu stays
            // false until the first AddChild.
            children.CollectionChanged
                                      += OnChildrenCollectionChanged;
        }

        #region Public Properties

        public AuxSelectionMenuItem Item
        {
            get
            {
                return item;
            }
        }

        public ReadOnlyObservableCollection<AuxAuthoriseMenuNode> ReadOnlyChildren
        {
            get
            {
                return readOnlyChildren;
            }
            private set
            {
                readOnlyChildren = value;
            }
        }

        #endregion //Public Properties

        #region Private Methods

        private void OnChildrenCollectionChanged(object sender,
                                                          NotifyCollectionChangedEventArgs e)
        {
            // Runs on every collection change. For example, the first AddChild makes Count 1 and
            // sets HasSubMenu to true. The setter notifies each time, even when the value is
            // unchanged.
            HasSubMenu = children != null &&
                               children.Count > 0;
        }
        #endregion //Private Methods

        #region Public Methods

        public void AddChild(AuxAuthoriseMenuNode child)
        {
            children.Add(child);
        }

        public bool HasChildren()
        {
            // Gives the same answer as HasSubMenu, but is worked out from the collection on each
            // call and raises no notification.
            return children.Count > 0;
        }
        #endregion //Public Methods

        #region DisplayString

        public string DisplayString
        {
            get
            {
                return displayString;
            }
            set
            {
                displayString = value;
                // Notifies on every set, even when the new text equals the old.
                OnPropertyChanged("DisplayString");
            }
        }

        #endregion

        #region HasSubMenu

        public bool HasSubMenu
        {
            get
            {
                return hasSubMenu;
            }
            private set
            {
                hasSubMenu = value;
                OnPropertyChanged("HasSubMenu");
            }
        }

        #endregion 

        #region IsEnabled

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        #endregion

        #region IsSelected

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }           
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        #endregion
    }
}
