/*
 * Fluent helpers for building a Container, where each method registers one component and returns
 * the same container so calls can be chained. RegisterComponent passes the container to the
 * builder, so a builder can use components registered earlier in the chain. ConnectToService
 * registers the connection under IAccessesService of the service interface, which is the key later
 * lookups must use.
 */
using System;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet.Remote.Clients
{
    public static class ContainerExtensions
    {
        public static Container RegisterComponent<TComponent>(this Container components, Func<Container, TComponent> componentBuilder)
            where TComponent : class
        {
            components.Register(componentBuilder(components));
            return components;
        }

        public static Container ConnectToService<TService>(this Container components)
            where TService : class, IKeepAlive
        {
            components.Register<IAccessesService<TService>>(ServiceConnector.ConfigureConnectionToRemoteService<TService>());
            return components;
        }

        public static Container ConnectToService<TService, TCallback, TCallbackImplementation>(this Container components)
            where TService : class, ISubscribesServiceCallbacks, IKeepAlive
            where TCallback : class
            where TCallbackImplementation : ServiceCallback<TService>, TCallback
        {
            // The callback implementation is read from the container here, so it must be
            // registered earlier in the chain.
            components.Register<IAccessesService<TService>>(ServiceConnector.ConfigureConnectionToRemoteService<TService, TCallback, TCallbackImplementation>(components.Get<TCallbackImplementation>()));
            return components;
        }
    }
}
