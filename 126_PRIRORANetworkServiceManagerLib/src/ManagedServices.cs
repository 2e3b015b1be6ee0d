using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading;

namespace PRIRORA.NetworkServiceManagerLib
{
    /// <summary>
    /// A managed service whose host holds one given instance for every client (InstanceContextMode.Single).
    /// The contract is given as a type; the service type name is the contract's full name.
    /// </summary>
    public class SplitSingletonManagedService : ManagedService
    {
        private readonly Type m_contractType;
        private readonly object m_instance;

        public SplitSingletonManagedService(Type contractType, object instance, IEnumerable<Binding> bindings,
            SynchronizationContext synchronizationContext = null)
        {
            m_contractType = contractType;
            m_instance = instance;
            CommonConstruct(null, bindings, synchronizationContext);
        }

        public override string ServiceTypeName => m_contractType.ToString();

        protected override void InitService()
        {
            CommonPreServiceHostInit();
            var host = new ServiceHost(m_instance);
            var behaviour = host.Description.Behaviors.Find<ServiceBehaviorAttribute>();
            if (behaviour != null)
            {
                behaviour.InstanceContextMode = InstanceContextMode.Single;
            }
            m_serviceHost = host;
            AddContractEndpoints(m_serviceHost, m_addressesAndBindings, m_optionalEndpointBehavior, m_contractType);
            CommonPostServiceHostInit();
        }

        /// <summary>One endpoint of the contract for each address and binding, with the optional behaviour.</summary>
        internal static void AddContractEndpoints(ServiceHost host, IEnumerable<AddressAndBinding> addressesAndBindings,
            IEndpointBehavior optionalEndpointBehavior, Type contractType)
        {
            foreach (AddressAndBinding addressAndBinding in addressesAndBindings)
            {
                var endpoint = host.AddServiceEndpoint(contractType, addressAndBinding.Binding, addressAndBinding.Address);
                if (optionalEndpointBehavior != null)
                {
                    endpoint.EndpointBehaviors.Add(optionalEndpointBehavior);
                }
            }
        }
    }

    /// <summary>The singleton managed service of contract TContract.</summary>
    public class SplitSingletonManagedService<TContract> : SplitSingletonManagedService where TContract : class
    {
        public SplitSingletonManagedService(TContract instance, IEnumerable<Binding> bindings,
            SynchronizationContext synchronizationContext = null)
            : base(typeof(TContract), instance, bindings, synchronizationContext)
        {
        }
    }

    /// <summary>The singleton managed service of contract TContract.</summary>
    public class SingletonManagedService<TContract> : SplitSingletonManagedService<TContract> where TContract : class
    {
        public SingletonManagedService(TContract instance, IEnumerable<Binding> bindings,
            SynchronizationContext synchronizationContext = null)
            : base(instance, bindings, synchronizationContext)
        {
        }
    }

    /// <summary>
    /// A managed service whose host makes one instance of the service type per client session.
    /// </summary>
    public class SplitPerSessionManagedService : ManagedService
    {
        private readonly Type m_serviceType;
        private readonly Type m_contractType;

        public SplitPerSessionManagedService(Type serviceType, Type contractType, IEnumerable<Binding> bindings)
        {
            m_serviceType = serviceType;
            m_contractType = contractType;
            CommonConstruct(null, bindings, null);
        }

        public override string ServiceTypeName => m_contractType.ToString();

        protected override void InitService()
        {
            CommonPreServiceHostInit();
            m_serviceHost = new ServiceHost(m_serviceType);
            SplitSingletonManagedService.AddContractEndpoints(m_serviceHost, m_addressesAndBindings, m_optionalEndpointBehavior, m_contractType);
            CommonPostServiceHostInit();
        }
    }

    /// <summary>The per-session managed service of a service type and its contract.</summary>
    public class PerSessionManagedService : SplitPerSessionManagedService
    {
        public PerSessionManagedService(Type serviceType, Type contractType, IEnumerable<Binding> bindings)
            : base(serviceType, contractType, bindings)
        {
        }
    }
}
