/*
 * Holds one entry of a sync source menu: a display name, an optional list of nested entries and
 * the selection the entry stands for. All three are plain get/set properties with no checks or
 * change notification. The constructor sets nothing, so each property stays null until assigned.
 */
using System.Collections.Generic;

namespace PRIRORA.ViewModel.Clock
{
    public class SyncSourceMenuItem
    {
        private string _displayName;
        private List<SyncSourceMenuItem> _subItems;
        private SyncSourceSelection _syncSourceSelection;

        public SyncSourceMenuItem()
        {}

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
            }
        }

        public List<SyncSourceMenuItem> SubItems
        {
            get
            {
                return _subItems;
            }
            set
            {
                _subItems = value;
            }
        }

        public SyncSourceSelection SyncSourceSelection
        {
            get
            {
                return _syncSourceSelection;
            }
            set
            {
                _syncSourceSelection = value;
            }
        }
    }
}
