/*
 * Keeps an assigner control's tile list: HandleDisplay takes tile names from display events into
 * Tiles, whose setter raises a property change, then ListChanged.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel
{
    public class TileListViewModel : AssignerControlViewModel
    {
        public TileListViewModel()
        {
            _Tiles = null;
        }

        /// <summary>
        /// Identifiers and names for each tile.
        /// </summary>
        public List<Tuple<int, string>> Tiles
        {
            get { return _Tiles; }
            set
            {
                // This compares list references, so assigning a different list with the same items
                // still raises both notifications.
                if (Equals(value, _Tiles))
                {
                    return;
                }
                _Tiles = value;
                OnPropertyChanged(@"Tiles");
                OnListChanged();
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            // Events of any other type are ignored, leaving Tiles unchanged.
            TileNamesValueEventArgs tileEvt = e as TileNamesValueEventArgs;
            if (tileEvt != null)
            {
                Tiles = tileEvt.Tiles;
            }
        }

        #region Private Members

        public event EventHandler ListChanged;

        protected virtual void OnListChanged()
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            EventHandler tmp = ListChanged;
            if (tmp != null)
            {
                tmp(this, EventArgs.Empty);
            }
        }

        private List<Tuple<int, string>> _Tiles;

        #endregion
    }
}
