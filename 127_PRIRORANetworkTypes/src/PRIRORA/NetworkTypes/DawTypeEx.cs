namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Which DAW control protocol each DawType speaks (059 McuInterface, 060 DawControlManager):
    /// HUI for HUI, Mackie Control for the named DAWs, neither for NoDaw.
    /// </summary>
    public static class DawTypeEx
    {
        public static bool IsHuiProtocolBased(this DawType dawType)
        {
            return dawType == DawType.HUI;
        }

        public static bool IsMcuProtocolBased(this DawType dawType)
        {
            switch (dawType)
            {
                case DawType.LogicPro:
                case DawType.Cubase:
                case DawType.Nuendo:
                case DawType.Ableton:
                case DawType.StudioOne:
                case DawType.ProTools:
                case DawType.PYR:
                case DawType.PYV:
                    return true;
                default:
                    return false;
            }
        }
    }
}
