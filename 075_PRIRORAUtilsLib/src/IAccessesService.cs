using System;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Runs code against a service that is reached through this accessor; false or default when it can't be reached.
    /// </summary>
    public interface IAccessesService<out TService> where TService : class
    {
        bool AccessService(Action<TService> action);

        TResult AccessService<TResult>(Func<TService, TResult> func);
    }
}
