using PRIRORA.NetworkTypes;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.ModalDialogLib.Network
{
    /// <summary>
    /// Support convenience methods for creating and using a context-independent modal dialog client.
    /// </summary>
    /// <remarks>
    /// If client is actually just a listener (e.g. audio server), the client's dialog display objects will never get called to display.
    /// </remarks>
    public static class DialogClient
    {
        /// <summary>
        /// Creates a network client using the supplied callback interface for updates from the service.
        /// </summary>
        /// <param name="appType">For logging.</param>
        public static void CreateClient(ComponentType appType)
        {
            // Create NetworkModalDialogManager (gets instantiated automatically with singleton behavior in ModalDialog).
            Singleton<ModalDialog>.Instance.AddManager(new NetworkModalDialogManager(null, appType));
        }

        /// <summary>
        /// Creates a network client using the supplied callback interface for updates from the service and display object.
        /// </summary>
        /// <param name="appType">For logging.</param>
        /// <param name="display">IModalDialogDisplay displaying with the ModalDialogManager.</param>
        public static void CreateClient(ComponentType appType, IModalDialogDisplay display)
        {
            // Create NetworkModalDialogManager (gets instantiated automatically with singleton behavior in ModalDialog).
            Singleton<ModalDialog>.Instance.AddManager(new NetworkModalDialogManager(new IModalDialogDisplay[] { display }, appType));
        }

        /// <summary>
        /// Creates a network client using the supplied callback interface for updates from the service and display objects.
        /// </summary>
        /// <param name="appType">For logging.</param>
        /// <param name="displays">Array of IModalDialogDisplay objects displaying with the ModalDialogManager.</param>
        public static void CreateClient(ComponentType appType, IModalDialogDisplay[] displays)
        {
            // Create NetworkModalDialogManager (gets instantiated automatically with singleton behavior in ModalDialog).
            Singleton<ModalDialog>.Instance.AddManager(new NetworkModalDialogManager(displays, appType));
        }
    }
}
