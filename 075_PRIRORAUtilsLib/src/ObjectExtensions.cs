using System;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Extensions on any object (031's channel details fader view closes a menu with menu?.Apply(x => x.IsOpen = false)).
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>Runs the action on the object.</summary>
        public static void Apply<T>(this T obj, Action<T> action)
        {
            action(obj);
        }
    }
}
