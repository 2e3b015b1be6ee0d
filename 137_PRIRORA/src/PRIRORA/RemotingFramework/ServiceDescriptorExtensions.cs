/*
 * Turns a service descriptor into a running hosted service. The instancing mode is read from the
 * implementation's ServiceBehaviorAttribute and selects a per-session host or a singleton host.
 * The singleton host gets one instance created here.
 */
using System;
using System.ServiceModel;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.RemotingFramework
{
	public static class ServiceDescriptorExtensions
	{
		public static void BuildAndOpenManagedService(this IDescribesService serviceDescriptor)
		{
			PriroraAssert.Assert(serviceDescriptor != null, "serviceDescriptor is null");

			// Only PerSession and Single are handled. PerCall, or any other mode, ends in
			// NotSupportedException.
			switch(serviceDescriptor.GetServiceInstanceContextMode())
			{
				case InstanceContextMode.PerSession:
					var perSessionManagedService = new SplitPerSessionManagedService(serviceDescriptor.ServiceType, serviceDescriptor.ServiceContractType, ServiceBindingsBuilder.BuildBindings());
					perSessionManagedService.OpenService();
					break;

				case InstanceContextMode.Single:
					// The single instance comes from CreateInstanceOfService, so the service type
					// needs a public parameterless constructor.
					var singletonManagedService = new SplitSingletonManagedService(serviceDescriptor.ServiceContractType, serviceDescriptor.CreateInstanceOfService(), ServiceBindingsBuilder.BuildBindings(), null);
					singletonManagedService.OpenService();
					break;

				default:
					throw new NotSupportedException();
			}
		}

		public static InstanceContextMode GetServiceInstanceContextMode(this IDescribesService serviceDescriptor)
		{
			PriroraAssert.Assert(serviceDescriptor != null, "serviceDescriptor is null");

			var serviceBehaviorAttribute = AttributeHelpers.GetAttribute<ServiceBehaviorAttribute>(serviceDescriptor.ServiceType, false);
			// A service type without ServiceBehaviorAttribute is rejected here rather than being
			// given a default mode.
			if (serviceBehaviorAttribute == null)
				throw new ArgumentException("Descriptor describes a service implementation for which no " + typeof(ServiceBehaviorAttribute) + " is specified", "serviceDescriptor");

			return serviceBehaviorAttribute.InstanceContextMode;
		}

		public static object CreateInstanceOfService(this IDescribesService serviceDescriptor)
		{
			PriroraAssert.Assert(serviceDescriptor != null, "serviceDescriptor is null");

			// Activator.CreateInstance throws if ServiceType has no public parameterless
			// constructor.
			return Activator.CreateInstance(serviceDescriptor.ServiceType);
		}
	}
}
