/*
 * Mirrors a device's redundancy state, pushed in by the assigner framework, into bindable
 * properties. HandleDisplay accepts only RedundancyValueEventArgs and ignores any other args
 * without changing anything. It copies six fields from the Redundancy value the args carry into
 * private setters. Each setter compares the new value with the stored one and raises a
 * property-change notification only on a change, so a repeated identical update raises nothing.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.IO
{
    public class RedundancyAssignerControlViewModel : AssignerControlViewModel
    {
        private RedundancyScheme m_scheme;
        private bool m_isEnabled;
        private bool m_isReadOnly;
        private RedundancyRank m_rank;
        private RedundantResourcesStatus m_resourcesStatus;
        private PRIRORA.NetworkTypes.Redundancy.RedundancyStatus m_redundancyStatus;

        public RedundancyAssignerControlViewModel()
        {
        }

        /// <summary>
        /// Every setter below is private, so these values change only through HandleDisplay.
        /// </summary>
        public RedundancyScheme Scheme
        {
            get { return m_scheme; }
            private set
            {
                if (m_scheme == value)
                    return;
                m_scheme = value;
                OnPropertyChanged("Scheme");
            }
        }

        public bool IsEnabled
        {
            get { return m_isEnabled; }
            private set
            {
                if (m_isEnabled == value)
                    return;
                m_isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public PRIRORA.NetworkTypes.Redundancy.RedundancyStatus RedundancyStatus
        {
            get { return m_redundancyStatus; }
            private set
            {
                if (m_redundancyStatus == value)
                    return;
                m_redundancyStatus = value;
                OnPropertyChanged("RedundancyStatus");
            }
        }

        public bool IsReadOnly
        {
            get { return m_isReadOnly; }
            private set
            {
                if (m_isReadOnly == value)
                    return;
                m_isReadOnly = value;
                OnPropertyChanged("IsReadOnly");
            }
        }

        public RedundancyRank Rank
        {
            get { return m_rank; }
            private set
            {
                if (m_rank == value)
                    return;
                m_rank = value;
                OnPropertyChanged("Rank");
            }
        }

        public RedundantResourcesStatus ResourcesStatus
        {
            get { return m_resourcesStatus; }
            private set
            {
                if (m_resourcesStatus == value)
                    return;
                m_resourcesStatus = value;
                OnPropertyChanged("ResourcesStatus");
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            var args = e as RedundancyValueEventArgs;
            // The device type view model throws on unexpected args, but this one returns and
            // leaves every property as it was.
            if (args == null)
                return;

            // The name is fully qualified because Redundancy is also the last part of the imported
            // PRIRORA.NetworkTypes.Redundancy namespace.
            PRIRORA.NetworkTypes.IODevice.Redundancy redundancy = args.Redundancy;

            // The properties update one at a time in this order, each raising its own
            // notification. A listener reacting to IsReadOnly may therefore still see the old
            // Rank, Scheme and later values.
            IsReadOnly = redundancy.IsReadOnly;
            Rank = redundancy.Rank;
            Scheme = redundancy.Scheme;
            IsEnabled = redundancy.IsEnabled;
            RedundancyStatus = redundancy.RedundancyStatus;
            ResourcesStatus = redundancy.ResourcesStatus;
        }
    }
}
