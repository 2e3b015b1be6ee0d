using System;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Holds the one instance of <typeparamref name="T"/> for the process, created on first use.
    /// </summary>
    public class Singleton<T> where T : class
    {
        private static readonly Lazy<T> s_instance = new Lazy<T>(() => (T) Activator.CreateInstance(typeof(T), true));

        public static T Instance => s_instance.Value;
    }
}
