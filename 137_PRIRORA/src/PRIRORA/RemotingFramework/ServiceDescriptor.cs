/*
 * Pairs a service implementation type with the contract it serves, exposed only through
 * IDescribesService. The constraint guarantees at compile time that TService implements
 * TServiceContract.
 */
using System;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.UtilsLib;

namespace PRIRORA.RemotingFramework
{
	public class ServiceDescriptor<TService, TServiceContract>: IDescribesService
		where TService: class, TServiceContract
	{
		Type IDescribesService.ServiceType => typeof(TService);

		Type IDescribesService.ServiceContractType => typeof(TServiceContract);
	}
}
