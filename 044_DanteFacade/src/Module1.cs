using System;
using DanteFacade.ConMon;

/// <summary>
/// The facade's module-level functions. The native API's functions are reached through this
/// class too, from the class it derives from.
/// </summary>
internal abstract unsafe class Module1 : DanteApiNative
{
    /// <summary>
    /// Error traces are let through until the throttler heats up.
    /// </summary>
    internal static bool ShouldTrace(DanteFacade.HotThrottler throttler)
    {
        return !throttler.ShouldThrottle();
    }

    internal static string ResultToString(DanteFacade.Result result)
    {
        return result.ToString();
    }

    internal static ulong GetTickCount64()
    {
        return DanteFacade.Win32.GetTickCount64();
    }

    internal static dr_device* iz(IntPtr dapiResourceId)
    {
        return (dr_device*)dapiResourceId.ToPointer();
    }
}
