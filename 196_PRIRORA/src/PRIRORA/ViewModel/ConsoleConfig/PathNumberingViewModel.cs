/*
 * Keeps a local path numbering scheme alongside the last value the assigner reported, so the view
 * can show which scheme is chosen and whether it differs from the server. Assigner updates arrive
 * through HandleDisplay and set both copies; user edits set only the local one.
 * ApplyLocalNumberingSchemeValue sends a differing local value through the assigner control and
 * clears the pending flag, and ResetFromAssignerValue throws away the local edit.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UIFramework;
using System;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.DisplayUtils;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    public class PathNumberingViewModel : AssignerControlViewModel
    {
        private PathNumberingScheme numberingScheme;
        private bool numberByFormattedPath;
        private bool numberByPathLegs;
        /// <summary>
        /// Holds the last value received from the assigner; it is FORMATTED_PATH until one arrives,
        /// and only HandleDisplay changes it.
        /// </summary>
        private PathNumberingScheme serverNumberingScheme = PathNumberingScheme.FORMATTED_PATH;
        private string numberingSchemeInfo;
        private bool hasPendingChanges;

        public event EventHandler NumberingSchemeServerValueChanged;
        public event EventHandler HasPendingChangesChanged;

        public PathNumberingViewModel()
        {

        }

        public PathNumberingScheme NumberingScheme
        {
            get { return numberingScheme; }
            set
            {
                if (value != numberingScheme)
                {
                    numberingScheme = value;
                    OnPropertyChanged("NumberingScheme");
                    // Despite its name, this event fires on any change to the local value,
                    // including user edits.
                    if (NumberingSchemeServerValueChanged != null)
                    {
                        NumberingSchemeServerValueChanged(this, EventArgs.Empty);
                    }
                }

                // Runs on every assignment, changed or not, so the flags, info text and pending
                // state are always recomputed.
                UpdateSchemeState();
            }
        }

        public string NumberingSchemeInfo
        {
            get { return numberingSchemeInfo; }
            set
            {
                if (value != numberingSchemeInfo)
                {
                    numberingSchemeInfo = value;
                    OnPropertyChanged("NumberingSchemeInfo");
                }
            }
        }

        public bool NumberByFormattedPath
        {
            get { return numberByFormattedPath; }
            set
            {
                if (value != numberByFormattedPath)
                {
                    numberByFormattedPath = value;
                    OnPropertyChanged("NumberByFormattedPath");
                }
            }
        }

        public bool NumberByPathLegs
        {
            get { return numberByPathLegs; }
            set
            {
                if (value != numberByPathLegs)
                {
                    numberByPathLegs = value;
                    OnPropertyChanged("NumberByPathLegs");
                }
            }
        }

        /// <summary>
        /// Raises HasPendingChangesChanged instead of a property change notification.
        /// </summary>
        public bool HasPendingChanges
        {
            get
            {
                return hasPendingChanges;
            }
            private set
            {
                if (value != hasPendingChanges)
                {
                    hasPendingChanges = value;
                    if (HasPendingChangesChanged != null)
                    {
                        HasPendingChangesChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            var enumVal = valueEventArgs as EnumValueEventArgs<PathNumberingScheme>;
            if (enumVal != null)
            {
                // Sets the server copy first, so the local assignment that follows compares equal
                // and pending changes become false.
                NumberingScheme = serverNumberingScheme = enumVal.EnumValue;
            }
        }

        public void ResetFromAssignerValue()
        {
            NumberingScheme = serverNumberingScheme;
        }

        private void UpdateSchemeState()
        {
            NumberByFormattedPath = (NumberingScheme == PathNumberingScheme.FORMATTED_PATH);
            NumberByPathLegs = (NumberingScheme == PathNumberingScheme.PATH_LEGS);
            NumberingSchemeInfo = DisplayUtils.DisplayNames.PathNumberingSchemeNames.FullDisplayName(NumberingScheme);
            HasPendingChanges = !(NumberingScheme == serverNumberingScheme);
        }

        /// <summary>
        /// Apply the current local value to the server
        /// </summary>
        /// <returns>Was the value actually changed.</returns>
        public bool ApplyLocalNumberingSchemeValue()
        {
            // Sends the value only when it differs from the server copy. The server copy stays as
            // it is until HandleDisplay reports a new value, so until then any further assignment
            // to NumberingScheme is still compared with the old server value.
            bool changed = (NumberingScheme != serverNumberingScheme);
            if (changed)
            {
                EventAssignerControl.Send(new EnumValueEventArgs<PathNumberingScheme>(NumberingScheme));
            }
            HasPendingChanges = false;
            return changed;
        }

    }
}
