/*
 * WCF callback contract a NetQueryService client implements to be told of changes to domains,
 * global tags, logicals and label associations. Its operation names match the events the caches in
 * these files subscribe to on NetQueryServiceCallback.
 */
using System.ServiceModel;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Labelling;
using PRIRORA.IONet.Tagging;

namespace PRIRORA.IONet.Remote
{
    /// <summary>
    /// This is the callback contract implemented by the consumer of the <see cref="INetQueryService">NetQueryService</see>.
    /// </summary>
    public interface INetQueryServiceCallback
    {
        [OperationContract]
        void HandleDomainRegistered(Address address);

        [OperationContract]
        void HandleDomainToBeDeregistered(Address address);

        [OperationContract]
        void HandleDomainNameChanged(Address address, string newName);

        /// <summary>
        /// Carries the full new tag set, with global tag references passed as a separate array.
        /// </summary>
        [OperationContract]
        void HandleDomainTagsChanged(Address address, Tag[] tags, GlobalTagReference[] globalTagReferences);

        [OperationContract]
        void HandleDomainGroupChanged(Address address);

        [OperationContract]
        void HandleDomainNetworkStatusChanged(Address address, NetworkStatus netStatus);

        [OperationContract]
        void HandleDomainLayersChanged(Address address, Layers layers);

        /// <summary>
        /// Identifies the domain only through the configuration, whose Subject is the address
        /// DomainsCache looks up.
        /// </summary>
        [OperationContract]
        void HandleDomainAliasingConfigurationChanged(AliasingConfiguration domainAliasingConfiguration);

        [OperationContract]
        void HandleGlobalTagCreated(GlobalTag globalTag);
        
        [OperationContract]
        void HandleGlobalTagDestroyed(GlobalTag globalTag);

        [OperationContract]
        void HandleGlobalTagsReordered();

        [OperationContract]
        void HandleLogicalRegistered(Address logicalDeviceAddress);

        [OperationContract]
        void HandleLogicalDeregistered(Address logicalDeviceAddress);

        [OperationContract]
        void HandleLabelAssociationRegistered(LabelAssociation labelAssociation);

        [OperationContract]
        void HandleLabelAssociationChanged(LabelAssociation labelAssociation);

        /// <summary>
        /// Only the address is passed; LabellingCache reports the removal with label id 0.
        /// </summary>
        [OperationContract]
        void HandleLabelAssociationDeregistered(Address associatedAddress);
    }
}
