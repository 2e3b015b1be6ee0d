/*
 * Keeps the path last reported by the assigner and announces each change through a property notice
 * and the SelectedPathChanged event.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel
{
    public class MasterSelectedPathViewModel : AssignerControlViewModel
    {
        /// <summary>
        /// Holds regularity 0 and regular 0 until the first display update.
        /// </summary>
        private RegularityRegularValueEventArgs m_selectedPath = new RegularityRegularValueEventArgs(0,0);

        public MasterSelectedPathViewModel()
        {
        }
        public RegularityRegularValueEventArgs SelectedPath
        {
            get { return m_selectedPath; }
            set
            {
                // A value that object.Equals finds equal to the current one raises neither notice.
                if (Equals(value, m_selectedPath))
                {
                    return;
                }

                m_selectedPath = value;
                OnPropertyChanged("SelectedPath");
                OnSelectedPathChanged();
            }
        }

        public event EventHandler SelectedPathChanged;

        private void OnSelectedPathChanged()
        {
            // Copying the handler first keeps an unsubscribe between the null check and the call
            // from causing a null reference.
            EventHandler handler = SelectedPathChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            // Other argument types are ignored. A match is copied into a new instance from its
            // Regularity and Regular.
            RegularityRegularValueEventArgs regularArgs = e as RegularityRegularValueEventArgs;
            if (regularArgs != null)
            {
                SelectedPath = new RegularityRegularValueEventArgs(regularArgs.Regularity, regularArgs.Regular);
            }
        }
    }
}
