using System;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Inaccessible helper class for serialization/naming of the service contract interface.
    /// </summary>
    internal abstract class AccessesServiceContract<TService> : IAccessesService<TService>
        where TService : class
    {
        /// <summary>
        /// Both explicit implementations always throw NotSupportedException, so calls through
        /// IAccessesService on a derived instance fail.
        /// </summary>
        bool IAccessesService<TService>.AccessService(Action<TService> action)
        {
            throw new NotSupportedException();
        }

        TResult IAccessesService<TService>.AccessService<TResult>(Func<TService, TResult> func)
        {
            throw new NotSupportedException();
        }
    }
}
