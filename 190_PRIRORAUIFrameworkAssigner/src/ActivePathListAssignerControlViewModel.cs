/*
 * Turns path-list edits into ActionPathListValueEventArgs messages and sends each one through the
 * inherited EventAssignerControl, one message per call. Each public method picks a ValueAction
 * (Set, Add or Remove) and passes the given path ids on unchanged. Nothing is kept locally, so the
 * current list lives wherever the control sends it.
 */
namespace PRIRORA.UIFramework.Assigner
{
    using System.Collections.Generic;

    using PRIRORA.NetworkTypes;

    /// <summary>
    /// The active path list assigner control view model.
    /// </summary>
    public class ActivePathListAssignerControlViewModel : PathListAssignerControlViewModel
    {
        public ActivePathListAssignerControlViewModel()
            : base()
        {
        }

        public void SetPaths(IEnumerable<PathListValueEventArgs.PathId> pathIds)
        {
            var newEventArgs = new ActionPathListValueEventArgs(
                ActionPathListValueEventArgs.ValueAction.Set,
                pathIds);

            this.EventAssignerControl.Send(newEventArgs);
        }

        /// <summary>
        /// Clearing is a Set with an empty list, so the caller needs no knowledge of which paths
        /// are currently present.
        /// </summary>
        public void ClearPaths()
        {
            var newEventArgs = new ActionPathListValueEventArgs(
                ActionPathListValueEventArgs.ValueAction.Set,
                new List<PathListValueEventArgs.PathId>());

            this.EventAssignerControl.Send(newEventArgs);
        }

        public void AddPaths(IEnumerable<PathListValueEventArgs.PathId> pathIds)
        {
            var newEventArgs = new ActionPathListValueEventArgs(
                ActionPathListValueEventArgs.ValueAction.Add,
                pathIds);

            this.EventAssignerControl.Send(newEventArgs);
        }

        public void RemovePaths(IEnumerable<PathListValueEventArgs.PathId> pathIds)
        {
            var newEventArgs = new ActionPathListValueEventArgs(
                ActionPathListValueEventArgs.ValueAction.Remove,
                pathIds);

            this.EventAssignerControl.Send(newEventArgs);
        }
    }
}
