/*
 * Stores the currently highlighted nodes as a list of objects, so a view can bind to it, for a
 * manager typed on the node type T.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UIFramework;
using System.Windows.Controls;
using System.Windows;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.DynamicAutomation
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class ListSelectionAndHighlightManager<T> : ViewModel
    {
        #region Fields

        private IList<object> _currentHighlightedNodeList;

        #endregion

        #region Constructors

        public ListSelectionAndHighlightManager() { }

        #endregion

        #region Properties

        public IList<object> CurrentHighlightedNodeList
        {
            get
            {
                return _currentHighlightedNodeList;
            }

            set
            {
                // The list is stored before OfType runs. A null value is therefore already stored
                // when OfType throws on a null source, so the setter must not be given null.
                _currentHighlightedNodeList = value;
                var nodes = _currentHighlightedNodeList.OfType<T>();
                var node = nodes.FirstOrDefault();
            }
        }

        #endregion
    }
}
