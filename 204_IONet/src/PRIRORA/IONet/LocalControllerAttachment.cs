using System;

namespace PRIRORA.IONet
{
    /// <summary>
    /// Reports when the first local controller attaches to a controllable domain and when the last
    /// one detaches (039's ParameterControlManager; 178's AutomaticLocalOwnership listens).
    /// </summary>
    public interface IReportsLocalControllerAttachment
    {
        event EventHandler<IdEventArgs<Address>> AttachingFirstLocalController;
        event EventHandler<IdEventArgs<Address>> DetachingLastLocalController;
    }

    /// <summary>
    /// Where the one reporter of local controller attachment is registered; listeners that come
    /// before it wait for <see cref="ProviderRegistered"/>.
    /// </summary>
    public static class ReportsLocalControllerAttachmentProvider
    {
        private static IReportsLocalControllerAttachment reportsLocalControllerAttachment;

        public static IReportsLocalControllerAttachment ReportsLocalControllerAttachment
        {
            get { return reportsLocalControllerAttachment; }
            set
            {
                reportsLocalControllerAttachment = value;
                ProviderRegistered?.Invoke(null, EventArgs.Empty);
            }
        }

        /// <summary>Raised each time a reporter is registered.</summary>
        public static event EventHandler ProviderRegistered;
    }
}
