namespace PRIRORA.DisplayUtils.ConsoleConfig
{
    public interface IInterCancellingSelectedPathCollection
    {
        /// <summary>
        /// Collection of paths may cease to be valid if underlying signal path collections have changed, 
        /// In the paths pane this means the collection does not exist in specified data path order
        /// the flag can be toggled if signal path collection is valid or invalid. 
        /// </summary>
        bool IsCollectionSelected { get; set; }

        /// <summary>
        /// Selected set of paths may not be selected and hence might have nothing to edit when applicable - yet enabling an edit button when path edit UI is connected
        /// </summary>
        bool HasPathsToEdit { get; set; }

        /// <summary>
        /// When moving paths a GUI might want to know that this is in progress to disable the ability to potentially copy/edit and be seen as 
        /// having to move a path which has not yet been determined.
        /// </summary>
        bool MovingInProgress { get; set; }

        /// <summary>
        /// When copying paths GUI might want to disable editing and moving paths whilst copy is in progress.
        /// </summary>
        bool CopyingInProgress { get; set; }

        /// <summary>
        /// This flag is separate from CopyingInProgress: one says whether a copy may start, the
        /// other whether a copy is already running.
        /// </summary>
        bool CanCopy
        {
            get; set;
        }

        /// <summary>
        /// Inter-cancelling - only a single path collection can have the current path at any one time
        /// </summary>
        void SetAsCurrentSelectedPathCollection();
    }
}
