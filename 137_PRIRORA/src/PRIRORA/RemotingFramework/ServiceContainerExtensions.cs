using PRIRORA.UtilsLib;

namespace PRIRORA.RemotingFramework
{
    public static class ServiceContainerExtensions
    {
        /// <summary>
        /// Whether the container gives access to the <typeparamref name="TService"/> service (holds
        /// the <see cref="IAccessesService{TService}"/> that AccessService goes through).
        /// </summary>
        public static bool Contains<TService>(this Container container)
            where TService : class
        {
            return container.Get<IAccessesService<TService>>() != null;
        }
    }
}
