namespace PRIRORA.ViewModel.IO
{
    using PRIRORA.NetworkTypes.IODevice;
    using PRIRORA.UIFramework.Assigner;

    /// <summary>
    /// Interface with the site controller to resolve name conflicts.
    /// </summary>
    public class ResolveConflictsViewModel : AssignerControlViewModel
    {
        /// <summary>
        /// Accepts the conflicting device.
        /// </summary>
        /// <param name="index">The index.</param>
        public void AcceptConflictingDevice(int index)
        {
            // Accept and reject take the same path and differ only by the action sent with the
            // conflict index.
            DeactivateServer(index, Conflict.Action.Accept);
        }

        /// <summary>
        /// Reject the conflicting device.
        /// </summary>
        /// <param name="index">The index.</param>
        public void RejectConflictingDevice(int index)
        {
            DeactivateServer(index, Conflict.Action.Reject);
        }

        /// <summary>
        /// Acts on the conflict at the server.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="action">The action.</param>
        private void DeactivateServer(int index, Conflict.Action action)
        {
            var eventAssignerControl = EventAssignerControl;
            // When no event control is present, the request is dropped without any error.
            eventAssignerControl?.Send(new DeviceConflictValueEventArgs { Action = action, Index = index });
        }
    }
}
