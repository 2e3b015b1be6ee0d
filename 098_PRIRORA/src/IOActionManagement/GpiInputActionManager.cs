/*
 * Holds one shared registry of GPI input actions, built lazily on the first read of ExitEmulator;
 * the private constructor leaves that property as the only way to reach it.
 */
using System;
using PRIRORA.TalbeVik.InputActionLib;

namespace IOActionManagement
{
    internal sealed class GpiInputActionManager :
        InputActionRegistry<GpiInputAction>
    {
        private GpiInputActionManager()
        { }

        private static readonly Lazy<GpiInputActionManager> _instance =
            new Lazy<GpiInputActionManager>(
                () => new GpiInputActionManager());

        public static GpiInputActionManager ExitEmulator
        {
            get { return _instance.Value; }
        }
    }
}
