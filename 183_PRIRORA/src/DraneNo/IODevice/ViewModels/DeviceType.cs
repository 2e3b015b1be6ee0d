/*
 * Device models shown for a Dante device, with Description texts as display strings; each SB model
 * has a Comp counterpart, and Offline and None are separate states. Values run implicitly from 0,
 * so inserting a member renumbers all that follow.
 */
using System.ComponentModel;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public enum DeviceType
    {
        [Description("SB 8.8")]
        Sb88 = 0,
        [Description("SB 8.8 (Comp)")]
        Sb88Comp,
        [Description("SB i16")]
        Sbi16,
        [Description("SB i16 (Comp)")]
        Sbi16Comp,
        [Description("SB 16.12")]
        Sb1612,
        [Description("SB 16.12 (Comp)")]
        Sb1612Comp,
        [Description("SB 32.24")]
        Sb3224,
        [Description("SB 32.24 (Comp)")]
        Sb3224Comp,
        [Description("A16.D16")]
        A16D16,
        [Description("A32")]
        A32,
        [Description("D64")]
        D64,
        [Description("Offline")]
        Offline,
        [Description("None")]
        None
    }
}
