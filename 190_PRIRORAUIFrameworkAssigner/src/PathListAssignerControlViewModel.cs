/*
 * Keeps the list of path identifiers most recently delivered to an assigner control by a display
 * event, and raises notifications when a different list arrives.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;

namespace PRIRORA.UIFramework.Assigner
{
    public class PathListAssignerControlViewModel : AssignerControlViewModel
    {
        private List<PathListValueEventArgs.PathId> pathIds;
        private EventHandler pathIdsValueChanged;
        public PathListAssignerControlViewModel()
        {
        }
        public List<PathListValueEventArgs.PathId> PathIds
        {
            get { return pathIds; }
            // Compares references, so a new list with equal contents still notifies, while the
            // same instance changed in place does not; PropertyChanged fires before
            // PathIdsValueChanged.
            private set
            {
                if (pathIds != value)
                {
                    pathIds = value;
                    OnPropertyChanged(nameof(PathIds));
                    OnPathIdsValueChanged();
                }
            }
        }

        protected virtual void OnPathIdsValueChanged()
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot leave null to invoke.
            EventHandler eventHandler = this.pathIdsValueChanged;
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }

        public event EventHandler PathIdsValueChanged
        {
            add { pathIdsValueChanged += value; }
            remove { pathIdsValueChanged -= value; }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            // Display events of any other type are ignored.
            if(e is PathListValueEventArgs valueEventArgs)
            {
                PathIds = valueEventArgs.PathIds;
            }
        }

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            // Prepare events are ignored.
            return;
        }
    }
}
