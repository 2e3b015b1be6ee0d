using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using SoftKeyFunctionMenuItem = PRIRORA.NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem;

namespace PRIRORA.UIFramework
{
    /// <summary>
    /// A MenuListNode is a node of a menu list that can hold child nodes.
    /// </summary>
    public class MenuListNode : ViewModel
    {
        /// <summary>
        /// The child menu nodes.
        /// </summary>
        protected readonly ObservableCollection<MenuListNode> m_children;

        /// <summary>
        /// Read-only version of the child nodes.
        /// </summary>
        private readonly ReadOnlyObservableCollection<MenuListNode> readOnlyChildren;

        /// <summary>
        /// Whether we are enabled or not.
        /// </summary>
        bool isEnabled = true;

        /// <summary>
        /// Primary text.
        /// </summary>
        string displayString;

        /// <summary>
        /// Secondary text.
        /// </summary>
        string secondaryDisplayString;

        /// <summary>
        /// Whether we have any children nodes.
        /// </summary>
        private bool hasSubMenu;

        /// <summary>
        /// Whether we are considered selected.
        /// </summary>
        private bool isSelected;

        /// <summary>
        /// Any additional parameter information that the view can give us to help handle the event that we are being activated.
        /// </summary>
        object parameter;

        /// <summary>
        /// Creates a new node with the given display strings; child nodes can be added to it.
        /// </summary>
        public MenuListNode(string displayString, string secondaryString = "")
        {
            this.displayString = displayString;
            this.secondaryDisplayString = secondaryString;
            m_children = new ObservableCollection<MenuListNode>();
            readOnlyChildren = new ReadOnlyObservableCollection<MenuListNode>(m_children);
            // Keeps HasSubMenu in step with every add, remove, move or replace of the children.
            m_children.CollectionChanged += ChildrenChanged;
        }

        /// <summary>
        /// Gets the Read Only Observable Collection of children available.
        /// </summary>
        public ReadOnlyObservableCollection<MenuListNode> ReadOnlyChildren
        {
            get { return readOnlyChildren; }
        }

        /// <summary>
        /// Responds to changes in the number of children.
        /// </summary>
        private void ChildrenChanged(object _, NotifyCollectionChangedEventArgs __)
        {
            // Raises HasSubMenu on every collection change, including moves that leave the count
            // unchanged.
            HasSubMenu = m_children != null && m_children.Count > 0;
        }

        /// <summary>
        /// Adds a new child to the local set.
        /// </summary>
        public void AddChild(MenuListNode child)
        {
            // Children are changed only through these methods, because callers get the read-only
            // view of m_children.
            m_children.Add(child);
        }

        /// <summary>
        /// Removes the child.
        /// </summary>
        public void RemoveChild(MenuListNode child)
        {
            m_children.Remove(child);
        }

        /// <summary>
        /// Replace RemoveAt from Observable Collection
        /// </summary>
        public void RemoveChildAtIndex(int index)
        {
            // RemoveAt, Move and Insert throw ArgumentOutOfRangeException for indices outside the
            // list, as ObservableCollection does.
            m_children.RemoveAt(index);
        }

        /// <summary>
        /// Replace Move from Observable Collection
        /// </summary>
        public void MoveChild(int oldIndex, int newIndex)
        {
            m_children.Move(oldIndex, newIndex);
        }

        /// <summary>
        /// Replace Insert from Observable Collection
        /// </summary>
        public void InsertChild(int index, MenuListNode item)
        {
            m_children.Insert(index, item);
        }

        /// <summary>
        /// The string of text to show in the list for this control.
        /// </summary>
        public virtual string DisplayString
        {
            get { return displayString; }
            set
            {
                // These setters notify even when the value is unchanged, unlike
                // ScreenPageMenuItemViewModel.
                displayString = value;
                OnPropertyChanged("DisplayString");
            }
        }

        /// <summary>
        /// The secondary text to show to the right of the display string field.
        /// </summary>
        public virtual string SecondaryDisplayString
        {
            get { return secondaryDisplayString; }
            set
            {
                secondaryDisplayString = value;
                OnPropertyChanged("SecondaryDisplayString");
            }
        }

        /// <summary>
        /// Do we have any sub nodes?
        /// </summary>
        public bool HasSubMenu
        {
            get { return hasSubMenu; }
            private set
            {
                hasSubMenu = value;
                OnPropertyChanged("HasSubMenu");
            }
        }

        /// <summary>
        /// Whether or not the node is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Whether or not the node is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Any additional information that the view can give us to help handle the event that
        /// we are being activated.
        /// </summary>
        public object Parameter
        {
            get { return parameter; }
            set
            {
                parameter = value;
                OnPropertyChanged("Parameter");
            }
        }
    }

    /// <summary>
    /// A node that displays information about a soft key function menu item.
    /// </summary>
    public class FunctionMenuListNode : MenuListNode
    {
        private readonly SoftKeyFunctionMenuItem _item;
        private string _buttonDisplayString;

        public FunctionMenuListNode(SoftKeyFunctionMenuItem item)
            : base(item.DisplayName)
        {
            // Falls back to the display name when the button name is empty; a null button name is
            // not equal to Empty, so it would be used as is.
            _buttonDisplayString = item.ButtonDisplayName != String.Empty ? item.ButtonDisplayName : item.DisplayName;
            _item = item;
        }

        public SoftKeyFunctionMenuItem Item
        {
            get { return _item; }
        }

        /// <summary>
        /// The text to show on the button for this node.
        /// </summary>
        public string ButtonDisplayString
        {
            // Changing this later does not affect DisplayString, which keeps the item's display
            // name.
            get { return _buttonDisplayString; }
            set
            {
                _buttonDisplayString = value;
                OnPropertyChanged("ButtonDisplayString");
            }
        }
    }
}
