/*
 * Lazily created single manager for GPI output actions; the private constructor makes the static
 * ExitEmulator property the only access point.
 */
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;
using System;

namespace IOActionManagement
{
    class GpiOutputActionManager : OutputActionManagerBase<GpiOutputAction>
    {
        GpiOutputActionManager()
        {
        }

        static readonly Lazy<GpiOutputActionManager> instance = new Lazy<GpiOutputActionManager>(() => new GpiOutputActionManager());

        public static GpiOutputActionManager ExitEmulator
        {
            get
            {
                return instance.Value;
            }
        }

    }

}
