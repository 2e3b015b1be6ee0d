namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Allows views to be interchanged dynamically/manually at run-time. In practice this is often to switching between audio plugin editor 
    /// and an instantiated device/component in the console configuration view. This saves the need to page via the navigation view or to have the 
    /// visual tree constantly being scaled to view multiple controls.
    /// </summary>
    /// <remarks>
    /// One of 2 ways to implement switching between views is used: <br />
    /// 1. Show and position popup in the same position as the other view and close the other view to give the sense of it being an overlay. The view 
    /// being interchanged to must be hidden behind popup or it can be seen through the popup opacity. This implementation is simpler in that it does not 
    /// require the popup size to change. However, content may not fit in the available space if there is not enough space, this causes issues with 
    /// viewing content on smaller screens. E.g Editing a plugin uses the popup to stop the view being scaled down to fit the plugin view, with the plugin view 
    /// overlaying the popup. <br />
    /// 2. Open and close the popup when view 1 is revealed or close the popup when view 1 is shown. This is similar to view 1 but it means the popup can revert 
    /// to its original width and height if editing content is generally larger than the window. This implementation must deal with flicker when the popup is opened 
    /// over the editing view and mustn't have any controls that auto-focus themselves. In practice this requires additional within the popup and the container 
    /// window to achieve, e.g. changing focus to OnInitialized and virtualizing the popup content to prevent flicker when the child window is activated/de-activated 
    /// (this would otherwise be seen through the subtle popup opacity gradient.)
    /// </remarks>
    public interface IInterCancellingPopup
    {
        /// <summary>
        /// Close the popup, question is whether or not the focus is changed to the hidden view when this operation is performed
        /// </summary>
        void Close();

        /// <summary>
        /// Open the popup, if the popup has been pre-opened it should simply ensure views are in the correct order to give 
        /// the pre-opened popup the impression that it was opened.
        /// </summary>
        void Open();
    }
}
